using System.Collections.Generic;
using UnityEngine;
using BallGame;

/// <summary>
/// Draws a game: the table, a RenderBall and its shadow for each ball, the cue and the path of the
/// cue ball, and the collision effects; its camera follows the game's camera. It also strikes the
/// cue: when the game asks for the cue animation it plays it, then tells the game it has finished.
/// </summary>
public class RenderGame : MonoBehaviour {
    public Camera myCamera;
    public RenderBall ballPrefab;
    public BallBillboard[] billboards;
    public GameObject cue;
    public RenderCueBallPath cueBallPath;
    public RenderCollision collisionPrefab;
    /// <summary>
    /// The flat model copied for each ball's shadow.
    /// </summary>
    public GameObject shadowPrefab;
    /// <summary>
    /// Seconds from the start of the cue's stroke to its strike.
    /// </summary>
    public float cueStrikeTime = 0.3f;
    /// <summary>
    /// How far the cue is drawn back before the stroke, in metres.
    /// </summary>
    public float cueBackSwing = 0.2f;
    public Vector3 lightPos = new Vector3(0f, 0f, 3f);

    BController controller;
    List<RenderBall> balls = new List<RenderBall>();
    List<GameObject> collisions = new List<GameObject>();
    List<float> collisionAge = new List<float>();
    // everything made for the game, destroyed when it ends
    List<GameObject> made = new List<GameObject>();
    float strikeTime;

    internal void setGame(BController _controller) {
        endGame();
        controller = _controller;
        GameObject tableMesh = Main.getTableMesh(controller.game.getDescGame().meshName);
        if (tableMesh != null) {
            GameObject table = Instantiate(tableMesh, transform);
            table.enableTree(true);
            made.Add(table);
        }
        float radius = controller.game.getBallRadius();
        foreach (BRenderBall renderBall in controller.game.getRenderBalls()) {
            GameObject go = Instantiate(ballPrefab.gameObject, transform);
            go.name = renderBall.desc.type.ToString();
            go.transform.localScale = new Vector3(radius, radius, radius);
            RenderBall rb = go.GetComponent<RenderBall>();
            made.Add(go);
            made.Add(rb.pathParticles.gameObject);
            rb.setRenderBall(renderBall);
            rb.setTrailColor(renderBall.desc.trailColor);
            GameObject shadow = Instantiate(shadowPrefab, transform);
            made.Add(shadow);
            rb.setShadowMesh(shadow);
            rb.setShadow(lightPos, Vector3.zero, new Vector3(0f, 0f, 1f), 0.001f);
            foreach (BallBillboard billboard in billboards) {
                if (billboard.ballType == renderBall.desc.type) {
                    GameObject board = Instantiate(billboard.prefab, transform);
                    board.transform.localScale = go.transform.localScale * 2f;
                    made.Add(board);
                    rb.setBillboard(board);
                    rb.setTrailColor(billboard.trailColor);
                }
            }
            go.SetActive(true);
            balls.Add(rb);
        }
        strikeTime = 0f;
    }

    internal void endGame() {
        controller = null;
        foreach (GameObject go in made) {
            Destroy(go);
        }
        made.Clear();
        balls.Clear();
        collisions.Clear();
        collisionAge.Clear();
        cue.SetActive(false);
        cueBallPath.gameObject.SetActive(false);
    }

    void Update() {
        if (controller == null) {
            return;
        }
        BGame game = controller.game;
        BInput input = game.getCurrentInput();

        // the camera
        BCamera camera = controller.getUserCamera();
        camera.transform.copyTo(myCamera.transform);
        myCamera.fieldOfView = camera.field * Mathf.Rad2Deg;

        foreach (RenderBall rb in balls) {
            rb.setUsePath(controller.getUsePath());
            rb.setUseBillboard(input.renderType == BRenderType.billboard);
            rb.setBillboard(myCamera.transform.position, myCamera.transform.up);
        }

        // the cue, drawn back and then struck forward
        float back = 0f;
        if (game.doShootAnim()) {
            strikeTime += Time.deltaTime;
            back = cueBackSwing * (1f - strikeTime / cueStrikeTime);
            if (strikeTime >= cueStrikeTime) {
                strikeTime = 0f;
                game.onCueAnimationFinished();
            }
        }
        DalviLin.XTransform cueTransform;
        bool showCue = game.getCueTransform(out cueTransform);
        cue.SetActive(showCue);
        if (showCue) {
            cueTransform.p -= cueTransform.z * back;
            cueTransform.copyTo(cue.transform);
            cue.GetComponent<MeshRenderer>().material.color = Main.getPowerColor(input.power);
        }

        // the path of the cue ball, while a shot is lined up
        bool showPath = showCue && input.targetLineOn && !game.doShootAnim();
        cueBallPath.gameObject.SetActive(showPath);
        if (showPath) {
            List<Vector2> path = game.getCueBallPath(cueBallPath.pathAccuracy);
            if (path.Count >= cueBallPath.pathAccuracy) {
                cueBallPath.setPath(path);
            }
        }

        // the collision effects
        foreach (BEffect effect in controller.takeParticleEvents()) {
            BEffectBallBallCollision collision = effect as BEffectBallBallCollision;
            if (collision != null) {
                GameObject go = Instantiate(collisionPrefab.gameObject, transform);
                made.Add(go);
                go.GetComponent<RenderCollision>().launch(collision);
                collisions.Add(go);
                collisionAge.Add(0f);
            }
        }
        for (int i = collisions.Count - 1; i >= 0; i--) {
            collisionAge[i] += Time.deltaTime;
            if (collisionAge[i] > collisions[i].GetComponent<RenderCollision>().life) {
                Destroy(collisions[i]);
                made.Remove(collisions[i]);
                collisions.RemoveAt(i);
                collisionAge.RemoveAt(i);
            }
        }
    }
}

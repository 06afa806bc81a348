/*
 * Runs a demo that cycles through the game list. Each game is played by two AI players for up to
 * timePerGame seconds, or until it ends, and is drawn by this object's own clone of renderGame.
 * reset must run before the first Update, because Update uses the controller that reset creates.
 */
using UnityEngine;
using System.Collections.Generic;

public class DemoGame : MonoBehaviour {
    public RenderGame renderGame;
    BallGame.BController controller;
    List<BallGame.BDescGame> gameList;
    float timeLeft;
    public float timePerGame = 10.0f;
    public float maxTimeStep = 0.05f;
    int iGame;

    void Awake() {
        // The template is cloned so the demo has its own render objects and camera, and renderGame
        // then points at the clone.
        GameObject go = Object.Instantiate( renderGame.gameObject );
        go.name = "DemoGfx";
        go.transform.SetParent( gameObject.transform );
        renderGame = go.GetComponent<RenderGame>();
    }

    void Start() {
        gameList = BallGame.BDescGame.getGameList();
    }

    void Update() {
        // update camera
        var screen = new BallGame.BScreen();
        screen.size.Set(Screen.width,Screen.height);
        screen.innerFraction = 1.0f;
        controller.setScreenSize(screen);

        // The step is capped, so a 0.2 s frame advances the game and the timer by only 0.05 s.
        float step = Mathf.Min(Time.deltaTime,maxTimeStep);
        controller.update(step);
        timeLeft -= step;

        if( timeLeft <= 0.0f || controller.isGameOver() ) {
            // Wraps back to the first game after the last.
            iGame = (iGame+1) % gameList.Count;
            reset();
        }
    }

    internal void setArea(Rect _rect) {
        float width = Screen.width;
        float height = Screen.height;
        // The rect is given relative to the screen centre and converted to camera pixels. On an
        // 800x600 screen, (-100, 50, 200, 100) becomes (300, 250, 200, 100).
        Rect measure = new Rect( _rect.xMin + width*0.5f,
            _rect.yMin + height*0.5f - _rect.height,
            _rect.width,
            _rect.height);

        renderGame.myCamera.pixelRect = measure;
    }

    public void reset() {
        endGame();

        timeLeft = timePerGame;
        BallGame.BDescController game = new BallGame.BDescController();
        game.game = gameList[iGame];
        game.playerList = new List<BallGame.BDescPlayer>();
        var player = new BallGame.BDescPlayer();
        player.name = "Jim";
        player.ai = true;
        game.playerList.Add( player );
        player = new BallGame.BDescPlayer();
        player.name = "Bob";
        player.ai = true;
        game.playerList.Add( player );

        // Every reset passes the same seed, 123, and both players are AI.
        controller = new BallGame.BController(game, 123, Main.getStadiumCameras(), BallGame.BSim.Type.basic,false);
        controller.setMessageDelay(0.0f);
        renderGame.setGame( controller );
    }

    internal void endGame() {
        renderGame.endGame();
    }
}

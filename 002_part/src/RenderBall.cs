/*
 * Mirrors a simulated ball onto this GameObject each frame. It copies the ball's transform, then
 * shows either the mesh or a billboard facing the camera. It also projects a shadow from a point
 * light onto the ground plane and moves the path trail, the debug skid trail and the sparks. The
 * ball's radius is read from localScale.x. setRenderBall, setBillboard and setShadow feed the
 * state that Update reads; Update touches the billboard object whenever a ball is set.
 */
using UnityEngine;

public class RenderBall : MonoBehaviour {

  /// <summary>
  /// Effects sit this far above the ball's lowest point: z is lowered by radius - particleHeight,
  /// so a radius of 0.03 lowers it by 0.027.
  /// </summary>
  public float particleHeight = 0.003f;
  public int maxTrailParts = 4;
  /// <summary>
  /// Minimum speed at which sparks emit.
  /// </summary>
  public float emissionSpeed = 0.1f;

  // Inspector stuff
  public TrailRenderer trailRenderer;
  public TrailRenderer pathParticles;
  public ParticleSystem sparks;

  // private stuff
  private BallGame.BRenderBall renderBall;
  private GameObject shadow;
  private GameObject billboard;
  private Color trailColor = Color.white;
  private Vector3 lightPos;
  private Vector3 groundPt;
  private Vector3 groundNormal;
  private float offset;
  private TrailRenderer currentSkid;
  private bool useBillboard;
  private bool usePath;
  private bool useSparks = true;

  private Vector3 camPos;
  private Vector3 camUp;

  void Awake() {
    if (!useSparks) {
      sparks.gameObject.SetActive(false);
    }
    currentSkid = null;
    // The trail object is kept inactive as the template for skid clones.
    trailRenderer.gameObject.SetActive(false);
    // The path trail is moved to the parent, so it does not inherit this ball's rotation;
    // updateTrail places it explicitly.
    pathParticles.gameObject.transform.SetParent(gameObject.transform.parent);
    pathParticles.name = name + "_trail";
	}

  public void setTrailColor(Color _color) {
    trailColor = _color;
  }

  void updateSkids() {
    // Skids are drawn only for the cue ball and only when a debug level is set.
    if (Main.options.getDebugLevel() == Options.debugNone || renderBall == null || renderBall.desc.type != BallGame.BBallType.cue) {
      currentSkid = null;
    } else {
      // One skid clone lasts while the ball spins. Dropping the reference starts a new one next
      // time, and autodestruct lets the old trail remove itself.
      bool slipping = renderBall.spinning;
      if (slipping) {
        if (currentSkid == null) {
          // make a new skid path
          GameObject go = GameObject.Instantiate(trailRenderer.gameObject);
          go.transform.SetParent(gameObject.transform.parent);
          currentSkid = go.GetComponent<TrailRenderer>();
          currentSkid.material.color = renderBall.desc.trailColor;
          currentSkid.gameObject.SetActive(true);
          currentSkid.autodestruct = true;
        }
      } else {
        currentSkid = null;
      }
      // move currentSkid to our new position if we have one.
      if (currentSkid != null) {
        Transform xf = currentSkid.gameObject.transform;
        float radius = gameObject.transform.localScale.x;
        Vector3 pos = renderBall.transform.p;
        pos.z -= (radius - particleHeight);
        xf.position = pos;
      }
    }
  }

  void updateSparks() {
    // Sparks need the path enabled, a moving ball and a speed above emissionSpeed.
    if (renderBall != null && renderBall.moving && usePath && renderBall.vel.magnitude > emissionSpeed) {
      // turn the sparks on
      if (!sparks.isPlaying) {
        sparks.Play();
      }
      // rotate the sparks to match our velocity and upwards
      Vector3 pos = gameObject.transform.position;
      float radius = gameObject.transform.localScale.x;
      pos.z -= (radius - particleHeight);
      Vector3 dir = renderBall.vel;
      dir.Normalize();
      Vector3 up = new Vector3(0, 0, 1);
      // Tilts the spray back against the travel direction: dir (1,0,0) gives (-1,0,1)/√2.
      Vector3 newUp = up - dir;
      newUp.Normalize();
      Transform xf = sparks.gameObject.transform;
      xf.position = pos;
      xf.LookAt(pos + newUp, up);
      sparks.startColor = trailColor;
    } else {
      // turn the sparks off
      if (sparks.isPlaying) {
        sparks.Stop();
      }
    }
  }

  void updateTrail() {
    if (renderBall == null || !usePath) {
      return;
    }

    // The trail point moves only while the ball moves.
    if (renderBall.moving) {
      pathParticles.material.SetColor("_EmisColor", trailColor);
      Transform xf = pathParticles.gameObject.transform;
      float radius = gameObject.transform.localScale.x;
      Vector3 pos = renderBall.transform.p;
      pos.z -= (radius - particleHeight);
      xf.position = pos;
    }
  }

	void Update () {
    updateTrail();
    updateSkids();
    if (useSparks) {
      updateSparks();
    }
    if (renderBall == null) {
      return;
    }
    // Copied first, so the billboard and shadow use this frame's position.
    renderBall.transform.copyTo(gameObject.transform);
    // update our display colour
    BallGame.BDescBall desc = renderBall.desc;
    MeshRenderer ourMeshR = GetComponent<MeshRenderer>();
    if (useBillboard) {
      ourMeshR.enabled = false;
      billboard.SetActive(true);

      Transform xf = billboard.transform;
      xf.position = gameObject.transform.position;
      xf.LookAt(camPos, camUp);
    } else {
      ourMeshR.enabled = true;
      billboard.SetActive(false);
      ourMeshR.material.color = desc.color;
    }

    // The shadow is optional; without it Update ends here.
    if (shadow == null) {
      return;
    }

    if (renderBall.onTable == false) {
      shadow.SetActive(false);
    } else {
      shadow.SetActive(true);
      
      // do the shadow
      Vector3 p = gameObject.transform.position;
      float radius = gameObject.transform.localScale.x;

      // Direction of the ray from the light through the ball's centre.
      Vector3 lightDir = p - lightPos;
      lightDir.Normalize();

      float lightDotN = Vector3.Dot(lightDir, groundNormal);
      if (lightDotN == 0.0f) {
        shadow.SetActive(false);
      } else {
        // Ray-plane intersection. With the ball at z 1, a ground at z 0 with normal (0,0,1) and a
        // light straight above, the dot product is -1 and t is 1, so proj lands at z 0.
        float t = Vector3.Dot(groundPt - p, groundNormal) / lightDotN;
        Vector3 proj = p + (lightDir * t);
        // The light direction with its normal component removed: the direction along the ground in
        // which the shadow stretches.
        Vector3 surfaceDir = lightDir - Vector3.Dot(lightDir, groundNormal) * groundNormal;
        surfaceDir.Normalize();

        float widthScale = radius;
        float stretch = Vector3.Dot(lightDir, groundNormal);
        if (stretch == 0.0f) {
          shadow.SetActive(false);
        } else {
          shadow.SetActive(true);
          // Lower grazing angles make a longer shadow; a stretch of magnitude 0.5 doubles the
          // length to twice the radius.
          float lengthScale = radius / stretch;

          DalviLin.XTransform tm = new DalviLin.XTransform();
          tm.p = proj;
          // Lifts the shadow off the ground by offset along the normal.
          tm.p += groundNormal * offset;
          {
            // z follows the ground normal, and y is perpendicular to both the normal and the
            // stretch direction.
            Vector3 z = groundNormal;
            Vector3 x = surfaceDir;
            Vector3 y = Vector3.Cross(z, x);
            tm.y = y; tm.z = z;
          }
          tm.copyTo(shadow.transform);
          // x scales with length along the light direction; y scales with the ball's width.
          shadow.transform.localScale = new Vector3(lengthScale, widthScale, 1.0f);
        }
      }
    }
  }

  /// <summary>
  /// Hides the shadow until Update decides whether the ball is on the table.
  /// </summary>
  public void Start() {
    if (shadow != null) {
      shadow.SetActive(false);
    }
  }

  public void setRenderBall(BallGame.BRenderBall _renderBall) {
    renderBall = _renderBall;
  }

  public void setShadowMesh(GameObject _shadow) {
    shadow = _shadow;
  }

  public void setBillboard(GameObject _billboard) {
    billboard = _billboard;
  }
  
  public void setShadow(Vector3 _lightPos, Vector3 _groundPt, Vector3 _groundNormal, float _offset) {
    lightPos = _lightPos;
    groundNormal = _groundNormal;
    groundPt = _groundPt;
    offset = _offset;
  }

  /// <summary>
  /// Camera position and up vector that the billboard turns to face.
  /// </summary>
  public void setBillboard(Vector3 _camPos, Vector3 _camUp) {
    camPos = _camPos;
    camUp = _camUp;
  }

  public BallGame.BRenderBall getRenderBall() {
    return renderBall;
  }

  public void setUseBillboard(bool flag) {
    useBillboard = flag;
  }

  public void setUsePath(bool flag) {
    usePath = flag;
  }
}

/*
 * Runs one played match as a front-end state. enter builds a fresh BController from desc, a seed
 * and the current options, hands it to the cloned RenderGame and resets the GUI widgets. update
 * then runs once per frame: it sizes the camera to the GUI focus area and syncs popups, shot info
 * and toolbar. Unless the exit requestor is up or the game is over, it also turns mouse, keyboard
 * and GUI state into a BInput, steps the controller with a clamped, time-scaled dt, plays its
 * sound events and refreshes the HUD. GUI callbacks only latch flags, which update reads and then
 * clears at the end of the frame.
 */
using BallGame;

using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;

// Handles the control stuff for the game state
public class FStateGame : FState
{
    /// <summary>
    /// Drag state for the left mouse button, chosen on button-down in updateInput's default branch;
    /// rotateView and translateBall fall back to none once the button is no longer held, and
    /// spinTweak falls back on button-up.
    /// </summary>
    private enum MouseMode
    {
        none,
        rotateView,
        translateBall,
        spinTweak,
    }

    public bool enableDebugText = false;
    public float messageDelay = 3.0f;
    public RenderGame renderGame = null;

    public int gameSeed = 456;
    public float rotateSpeed = 1.0f;
    public float zoomSpeedButton = 1.0f;
    public float zoomSpeedMouseClick = 1.0f;
    /// <summary>
    /// Cap on the frame delta given to the simulation, applied before the time scale, so a 0.5 s
    /// stall advances the game by at most 1/30 s.
    /// </summary>
    public float maxTimeStep = 1.0f / 30.0f;
    public float tiltSpeed = 1.0f;
    public AudioSource ballBallSnd;
    public AudioSource cueBallSnd;
    public AudioSource ballPocketSnd;

    public GameObject remoteCameraButton;

    GuiGame guiGame = null;
    BallGame.BController controller;
    /// <summary>
    /// Snapshot taken when a drag on a movable ball begins; translateBall measures the pointer's
    /// movement from startTouch and adds it to startBallPos.
    /// </summary>
    class BallGrab
    {
        internal BallGame.BBall ball;
        internal Vector3 startTouch;
        internal Vector3 startBallPos;
        internal Vector3 startMouse;
    };

    BallGrab ballGrab = new BallGrab();

    /// <summary>
    /// guiInput gathers button presses made between frames and is reset at the end of each update;
    /// input is rebuilt every frame in updateInput and passed to the controller.
    /// </summary>
    BallGame.BInput guiInput = new BallGame.BInput();
    BallGame.BInput input = new BallGame.BInput();

    /// <summary>
    /// View direction in the table plane; enter resets it to (0, -1), and rotateView and zoom-ball
    /// clicks overwrite it.
    /// </summary>
    Vector2 viewDirection = new Vector2(1.0f, 0.0f);
    /// <summary>
    /// Held in radians; updateInput clamps it every frame to the constants' min and max cue tilt.
    /// </summary>
    float viewTilt = 36 * Mathf.Deg2Rad;
    /// <summary>
    /// -1 while no result exists; set from the controller's winner on game over, or from the exit
    /// requestor's okay branch.
    /// </summary>
    int winnerId = -1;

    /// <summary>
    /// Baseline for rotateView: the rotation comes from the total mouse offset since the drag
    /// began, applied to these start values, not accumulated frame by frame.
    /// </summary>
    Vector2 startMouseTurn;
    Vector2 startCueDirection;
    bool guiZoomIn;
    bool guiZoomOut;
    bool guiZoomBall;
    bool guiSpin;
    bool showExitRequestor = false;


    float cueTiltStart;

    MouseMode mouseMode = MouseMode.none;
    /// <summary>
    /// The controller popup now shown in the requestor; it is compared by reference to detect a new
    /// popup.
    /// </summary>
    BPopupInfo currentPopup = null;

    /// <summary>
    /// Refreshed from tiltLockButton every frame; when on, vertical drags leave the tilt at its
    /// drag-start value.
    /// </summary>
    bool lockTilt = false;

    public override void awake()
    {
        base.awake();

        showExitRequestor = false;

        // Clones the assigned RenderGame object under this state and repoints the field to the
        // clone, so every later call works on the child named "IngameGfx".
        GameObject newGameObject = GameObject.Instantiate(renderGame.gameObject);
        newGameObject.name = "IngameGfx";
        newGameObject.transform.SetParent(this.gameObject.transform);
        renderGame = newGameObject.GetComponent<RenderGame>();
    }

    BallGame.BDescController desc = null;

    public override void exit()
    {
        base.exit();

        // Saving here keeps the particle and billboard toggles that updateInput writes into
        // Main.options.
        Options.save(Main.options);

        guiGame = Main.guiGame;
        guiGame.ballRack.gameObject.SetActive(false);
        guiGame.gameObject.SetActive(false);
        renderGame.endGame();
        renderGame.gameObject.SetActive(false);
        guiGame.requestor.gameObject.SetActive(false);
    }

    BallGame.BConstants getConstants()
    {
        return main.constants;
    }

    /// <summary>
    /// Normally returns the stored winnerId. With instantWinCheat on, it returns 0 while calls is
    /// below 4. After that it returns the first player id above zero among players 0 and 1, or 0 if
    /// there is none.
    /// </summary>
    public int getWinnerId()
    {
        if (Main.instantWinCheat() == false)
            return this.winnerId;
        if (calls < 4)
            return 0;
        for (int i = 0; i!=2; ++i)
        {
            int id = controller.getPlayer(i).desc.id;
            if (id > 0)
                return id;
        }
        return 0;
    }
    /// <summary>
    /// Counts enter calls over the life of this component and is never reset.
    /// </summary>
    int calls = 0;
    /// <summary>
    /// With instantWinCheat on, the metric head taken from the controller gets its winnerId
    /// overwritten by getWinnerId.
    /// </summary>
    internal BallGame.BMetricHead getMetricHead()
    {
        if (Main.instantWinCheat() == false)
        {
            return controller.getMetricHead();
        }
        BallGame.BMetricHead result = controller.getMetricHead();
        result.winnerId = getWinnerId();
        return result;
    }

    public override void enter()
    {
        base.enter();
        ++calls;

        winnerId = -1;

        currentPopup = null;

        guiSpin = false;
        guiZoomBall = false;
        showExitRequestor = false;

        guiGame = Main.guiGame;

        guiGame.ballRack.gameObject.SetActive(true);
        guiGame.requestor.gameObject.SetActive(false);

        guiGame.enableParts(true);

        guiGame.debugText.gameObject.SetActive(enableDebugText);
        guiGame.spinToolToggle.setOn(false);
        guiGame.gameObject.SetActive(true);

        guiGame.enableTweakPanel(false);
        guiGame.tiltLockButton.setOn(false);

        guiGame.requestor.gameObject.SetActive(false);

        guiGame.reset();

        // startCueTilt is in degrees and is converted because viewTilt is kept in radians.
        viewTilt = getConstants().startCueTilt * Mathf.Deg2Rad;
        viewDirection = new Vector2(0.0f, -1.0f);

        setMouseMode(MouseMode.none);
        renderGame.gameObject.SetActive(true);

        guiInput.reset();

        // A new controller for every match; desc must already have been set through init, and a
        // nonzero moveBalls option turns on ball moving.
        controller = new BallGame.BController(desc, getGameSeed(),
            Main.getStadiumCameras(),
            Main.options.getSimType(),
            Main.options.moveBalls != 0);

        controller.setMessageDelay(messageDelay);

        renderGame.setGame(controller);

        // The first screen size is the full window; from the first update on it is replaced by the
        // camera focus rect.
        BallGame.BScreen screen = new BallGame.BScreen();
        screen.innerFraction = 0.75f;
        screen.size.Set(Screen.width, Screen.height);
        controller.setScreenSize(screen);

        // All three values are reassigned in updateInput before the controller first receives this
        // input.
        input.zoom = -4.0f;
        input.spinAngle = 0.0f;
        input.spinStrength = 0.0f;

        guiGame.showTrailsToggle.setOn(Main.options.showParticles != 0);
        guiGame.billboardButton.setOn(Main.options.showBillboards != 0);

        // Both sliders start mid-range; updateInput squares the power, so 0.5 gives a shot power
        // of 0.25.
        guiGame.powerSlider.value = 0.5f;
        guiGame.basicPowerSlider.value = 0.5f;
    }

    /// <summary>
    /// Non-release builds use the fixed gameSeed, so every game gets the same seed; release builds
    /// draw a new one from Main.dice.
    /// </summary>
    int getGameSeed()
    {
        if (Main.releaseVersion == false)
            return gameSeed;
        return Main.dice.range(1, 1000000);
    }

    internal void init(BallGame.BDescController _desc)
    {
        desc = _desc;
    }

    internal BDescController getDescController()
    {
        return desc;
    }

    /// <summary>
    /// The basic sim shows only the basic panel. Other sims show the spin toggle but force it off
    /// while balls move or while the exit requestor or a popup is open; otherwise the tweak panel
    /// follows the toggle.
    /// </summary>
    void updateBallControls()
    {
        if (controller.getSimType() == BSim.Type.basic)
        {
            guiGame.tweakPanel.gameObject.SetActive(false);
            guiGame.spinToolToggle.gameObject.SetActive(false);
            guiGame.basicPanel.gameObject.SetActive(true);
        }
        else
        {
            guiGame.basicPanel.gameObject.SetActive(false);
            guiGame.spinToolToggle.gameObject.SetActive(true);
            if( controller.areBallMoving() )
                guiGame.spinToolToggle.setOn (false);
            if (false == showExitRequestor && null == controller.getCurrentPopup())
            {
                guiSpin = guiGame.spinToolToggle.isOn();
                guiGame.enableTweakPanel(guiSpin);
            }
            else
            {
                guiGame.spinToolToggle.setOn(false);
            }
        }
    }

    /// <summary>
    /// Pressing S writes the controller's layout as XML to "Layout.bin" in the working directory.
    /// Pressing L reads it back; any read or parse failure leaves layout null, and the current
    /// layout is then kept.
    /// </summary>
    void updateDebug()
    {
        if (Input.GetKeyDown(KeyCode.S))
        {
            BallLayout layout = controller.getLayout();
            XmlSerializer serializer = new XmlSerializer(typeof(BallLayout));
            TextWriter writer = new StreamWriter("Layout.bin");
            serializer.Serialize(writer, layout);
            writer.Close();
        }
        if (Input.GetKeyDown(KeyCode.L))
        {
            BallLayout layout = null;
            XmlSerializer serializer = new XmlSerializer(typeof(BallLayout));
            try
            {
                using TextReader reader = new StreamReader("Layout.bin");
                layout = (BallLayout)serializer.Deserialize(reader);
                reader.Close();
            }
            catch (Exception)
            {
                layout = null;
            }
            if (layout != null)
                controller.setLayout(layout);
        }
    }

    public override void update()
    {
        base.update();

        updateDebug();
        // With instantWinCheat on, the state ends at once and none of the frame work below runs.
        if (Main.instantWinCheat())
            finished = true;
        if (finished) return;

        lockTilt = guiGame.tiltLockButton.isOn();
        BallGame.BScreen screen = new BallGame.BScreen();
        screen.innerFraction = 0.75f;
            
        Vector2 top = Vector2.zero; Vector2 bottom = Vector2.zero;
        var cameraFocus = guiGame.cameraFocus.GetComponent<RectTransform>();
        // The camera's pixel rect comes from the cameraFocus widget's corners, and the same width
        // and height become the controller's screen size.
        Util.getRange(cameraFocus, out top, out bottom);
        Rect rect = new Rect(top.x, top.y, bottom.x - top.x, bottom.y - top.y);
        if( this.enableDebugText)
        {
            guiGame.debugText.text = BallGame.BSim.debugText;
        }

        updateBallControls();

        if (false == showExitRequestor && null == controller.getCurrentPopup())
        {
        }
        else
        {
            // A pending zoom-ball request is dropped while any requestor is up, so a click meant
            // for a dialog cannot zoom onto a ball.
            guiZoomBall = false;
        }
        renderGame.myCamera.pixelRect = rect;
        screen.size.Set(rect.width, rect.height);
        controller.setScreenSize(screen);

        updatePopups();

        updateShotInfo();

        updateToolbar();

        // While the exit requestor is open the match is paused: there is no input, no controller
        // step, no sound and no HUD update.
        if (showExitRequestor)
        {
        }
        else if (controller.isGameOver())
        {
            finished = true;
            winnerId = controller.getWinner().desc.id;
        }
        else
        {
            updateInput();

            // For example, a 0.1 s frame is cut to 0.0333 s, and a time scale of 2 then makes it
            // 0.0667 s.
            float dt = Mathf.Min(Time.deltaTime, maxTimeStep);
            dt *= Main.options.getTimeScale();

            controller.update(dt);

            updateSounds();
            updateHud();
            // Escape opens the exit confirmation; updatePopups handles the answer on the following
            // frames.
            if ( Input.GetKeyDown (KeyCode.Escape))
            {
                showExitRequestor = true; 
                guiGame.requestor.gameObject.SetActive (true);
                guiGame.requestor.init (Words.get ("REQUESTOR"), Words.get ("EXIT_GAME"),
                    true, true);
            }
        }

        // The message panel replaces the HUDs while zoom-ball picking is pending, the game is over
        // or the controller has a message; the text shown follows that order of priority: game
        // over, then message, then the tap hint.
        bool iconsHidden = guiZoomBall || controller.isGameOver() || controller.getMessage() != null;
        guiGame.messagePanel.gameObject.SetActive(iconsHidden);
        foreach(var hud in guiGame.huds)
        {
            hud.gameObject.SetActive(!iconsHidden);
        }
        if (iconsHidden)
        {
            string msg;
            if (controller.isGameOver())
            {
                msg = Words.get("GAME_OVER");
            }
            else if(controller.getMessage() != null)
            {
                msg = controller.getMessage();
            }
            else
            {
                msg = Words.get("TAP_BALL_TO_ZOOM");
            }
            guiGame.messageText.text = msg;
        }

        // Cleared only after updateInput has read it, so a press latched between frames counts
        // once.
        guiInput.reset();

        // camera information icons
        guiGame.informationIcons.gameObject.SetActive(!guiGame.requestor.gameObject.activeInHierarchy);
    }

    /// <summary>
    /// While the AI is thinking, the toolbar is hidden and the thinking caption shows instead, with
    /// "#1" replaced by the AI player's name.
    /// </summary>
    void updateToolbar()
    {
        bool aiThinking = controller.isAiThinking();

        guiGame.toolBar.gameObject.SetActive(!aiThinking);
        guiGame.CpuThinkingMessage.gameObject.SetActive(aiThinking);

        if(aiThinking)
        {
            var captionText = guiGame.CpuThinkingMessage.GetComponentInChildren<UnityEngine.UI.Text>();
            if(captionText != null)
            {
                // Player 0's name if its desc is marked ai, otherwise player 1's name.
                var opponentName = controller.getPlayer(controller.getPlayer(0).desc.ai ? 0 : 1).desc.name;
                captionText.text = Words.get("CPU_THINKING").Replace("#1", opponentName);
            }
            else
            {
                Util.logger("ERROR: no text!!!");
            }
        }
    }

    /// <summary>
    /// Mirrors the controller's current input, not the locally built one; the spin direction is
    /// greyed out unless the shot type is masse.
    /// </summary>
    void updateShotInfo()
    {
        BInput input = controller.getCurrentInput();
        guiGame.shotInfoDisplay.setPower(input.power);
        guiGame.shotInfoDisplay.setSpin(input.spinStrength, input.spinAngle);
        guiGame.shotInfoDisplay.setType(input.shotType);
        guiGame.shotInfoDisplay.spinDirection.setGrayedOut(input.shotType != BShotType.masse);
    }

    /// <summary>
    /// The exit requestor takes precedence over controller popups. Otherwise the requestor tracks
    /// the controller's popup: a new popup object opens it, and a null popup closes any open one.
    /// </summary>
    void updatePopups()
    {
        if (showExitRequestor)
        {
            guiGame.requestor.gameObject.SetActive (true);
            if (guiGame.requestor.isButtonOkayChosen())
            {
                finished = true;
                for ( int i = 0; i != 2; ++i )
                {
                    BPlayer p = controller.getPlayer( i );
                    if ( p.desc.ai == true )
                        winnerId = p.desc.id;
                }
                winnerId = 0;
            }
            else if (guiGame.requestor.isButtonCancelChosen())
            {
                showExitRequestor = false;
                guiGame.requestor.gameObject.SetActive (false);
            } 
        }
        else
        {
            BPopupInfo popupInfo = controller.getCurrentPopup();
            if (popupInfo == null) // no popup window, make sure none our fP
            {
                if (currentPopup != null) // check for end of requestor from game
                {
                    endPopup();
                }
            }
            else if (currentPopup != popupInfo) // start popup from game
            {
                startPopup(popupInfo);
            }
        }
    }

    void startPopup(BPopupInfo popupInfo)
    {
        currentPopup = popupInfo;
        guiGame.requestor.gameObject.SetActive(true);
        guiGame.requestor.init(popupInfo.title, popupInfo.text, popupInfo.okay, popupInfo.cancel);
    }

    void endPopup()
    {
        currentPopup = null;
        guiGame.requestor.deinit();
        guiGame.requestor.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each event sets the volume and restarts the AudioSource of its type; when several events of
    /// one type occur in a frame, they share that one source and the last volume set applies.
    /// </summary>
    void updateSounds()
    {
        List<BSoundEvent> sounds = controller.getSoundEvents();
        foreach (BSoundEvent sound in sounds)
        {
            switch (sound.type)
            {
                case BSoundEvent.Type.ballBall: 
                    ballBallSnd.volume = sound.volume;
                    ballBallSnd.Play();
                    break;
                case BSoundEvent.Type.cueBall:
                    cueBallSnd.volume = sound.volume;
                    cueBallSnd.Play();
                    break;
                case BSoundEvent.Type.ballPocket:
                    ballPocketSnd.volume = sound.volume;
                    ballPocketSnd.Play();
                    break;
                default:
                    break;
            }
        }
    }

    bool isOverGui()
    {
        return guiGame.isOverGui();
    }

    bool isOverPlayArea()
    {
        return guiGame.isOverPlayArea();
    }

    /// <summary>
    /// Builds the human input for this frame. It picks a ball under the mouse, updates the zoom,
    /// advances the mouse-mode state machine, reads spin and power from the panels and passes the
    /// result to controller.setHumanInput.
    /// </summary>
    void updateInput()
    {
        controller.setUsePath(guiGame.showTrailsToggle.isOn());
        Main.options.showParticles = guiGame.showTrailsToggle.isOn() ? 1 : 0;
        Main.options.showBillboards = guiGame.billboardButton.isOn() ? 1 : 0;
        this.input.reset();

        BBall hiliteBall = null;

        // ray from mouse into 3D
        Ray ray = renderGame.myCamera.ScreenPointToRay(Input.mousePosition);

        RaycastHit hit; // nearest 3D collision to camera
        // Only a collider whose object has a RenderBall counts as a ball hit; hit.point and the
        // object's position are reused if a drag starts.
        Physics.Raycast(ray, out hit);

        GameObject hitGo = null; // hit 3D object

        bool hitBall = false;
        if (hit.collider != null)
        {
            hitGo = hit.collider.gameObject;
            if (hitGo != null)
            {
                RenderBall rb = hitGo.GetComponent<RenderBall>();
                if (rb != null)
                {
                    hiliteBall = rb.getRenderBall().ball;
                    hitBall = true;
                }
            }
        }

        // In stereo view the ball nearest the ray is used when the raycast found none; such a ball
        // can be zoomed to but not grabbed, because hitBall stays false.
        bool allowStereoBall = controller.getViewType() == (int)BViewType.stereo;
        if (hiliteBall == null && allowStereoBall)
        {
            hiliteBall = controller.getNearestBall(ray.origin, ray.direction);
        }
        float zoom = controller.getCurrentZoom();

        // continuos zoom change
        if (Input.GetKey(KeyCode.F) || guiZoomIn)
        {
            // Key and button zoom scale with deltaTime, so the zoom speed does not depend on the
            // frame rate; the wheel adds one step per scroll amount.
            zoom += zoomSpeedButton * Time.deltaTime;
        }
        if (Input.GetKey(KeyCode.B) || guiZoomOut)
        {
            zoom -= zoomSpeedButton * Time.deltaTime;
        }

        // gradual zoom with wheel change
        zoom += Input.GetAxis("Mouse ScrollWheel") * zoomSpeedButton;
        zoom = Mathf.Clamp(zoom, controller.getConstants().zoomMin, controller.getConstants().zoomMax);

        Vector2 mousePos = Input.mousePosition;
        bool overPlayArea = guiGame.isOverPlayArea();

        input.ballGrab = false;

        switch (mouseMode)
        {
            case MouseMode.spinTweak:
                if (Input.GetMouseButtonUp(0))
                {
                    setMouseMode(MouseMode.none);
                }
                break;
            case MouseMode.rotateView:
                if (!Input.GetMouseButton(0))
                {
                    setMouseMode(MouseMode.none);
                }
                else
                {
                    BCamera camera = controller.getUserCamera();
                    // The angle grows with horizontal drag, scaled by the camera field and
                    // rotateSpeed, and the start direction is rotated by it; with start (0, -1)
                    // and a = π/2 the result is (1, 0).
                    Vector2 diff = mousePos - startMouseTurn;
                    float a = diff.x * camera.field * rotateSpeed;
                    float ca = Mathf.Cos(-a);
                    float sa = Mathf.Sin(-a);
                    viewDirection.x = startCueDirection.x * ca + startCueDirection.y * sa;
                    viewDirection.y = startCueDirection.y * ca - startCueDirection.x * sa;

                    viewTilt = cueTiltStart;
                    if (!lockTilt)
                    {
                        // this one is equal in screen and world
                        float turn = (diff.y / Screen.height) * tiltSpeed;
                        viewTilt -= turn;
                    }
                }
                break;
            case MouseMode.translateBall:
                if (!Input.GetMouseButton(0))
                {
                    setMouseMode(MouseMode.none);
                }
                else
                {
                    // ball translate use passing throug ball plane
                    Vector3 p0 = ballGrab.startTouch;
                    Vector3 n = new Vector3(0, 0, 1);
                    // Intersects the mouse ray with the plane through startTouch with its normal
                    // along z; when the ray is parallel to the plane (den 0), that frame sends no
                    // move.
                    float den = Vector3.Dot(ray.direction, n);
                    if (den != 0)
                    {
                        float alpha = Vector3.Dot( (p0 - ray.origin), n) / den;
                        Vector3 p1 = ray.origin + ray.direction * alpha;
                        Vector3 move = p1 - ballGrab.startTouch;
                        // Zeroing z keeps the ball at its start height.
                        move.z = 0; // in the plane
                        input.moveBallPos = ballGrab.startBallPos + move;
                        input.ballGrab = true;
                        input.moveBall = ballGrab.ball;
                    }
                }
                break;
            default:
                bool doneSomething = false;
                if (Input.GetMouseButtonDown(0))
                {
                    //mouse button down
                    if (guiSpin && Util.isOverGui(guiGame.powerSlider.gameObject))
                    {
                        doneSomething = true;
                    }
                    else if (hiliteBall != null && overPlayArea)
                    {
                        // With zoom-ball armed, the next click on a ball zooms onto it and takes
                        // over that ball's view direction and tilt.
                        if (guiZoomBall)
                        {
                            guiZoomBall = false;
                            input.zoomBall = hiliteBall;
                            viewDirection = hiliteBall.getViewDirection();
                            viewTilt = hiliteBall.getViewTilt();
                        }
                        else
                        {
                            // Only a ball hit by the raycast that the controller says may be moved
                            // starts a drag.
                            if (hitBall
                                && controller.canMoveBall(hiliteBall))
                            {
                                doneSomething = true;
                                setMouseMode(MouseMode.translateBall);
                                ballGrab.ball = hiliteBall;
                                ballGrab.startBallPos = hitGo.transform.position;
                                ballGrab.startTouch = hit.point;
                                ballGrab.startMouse = Input.mousePosition;
                            }
                        }
                    }

                    // Any other press in the play area starts a view rotation from the
                    // controller's current view direction and tilt.
                    if (!doneSomething && overPlayArea)
                    {
                        setMouseMode(MouseMode.rotateView);
                        startMouseTurn = Input.mousePosition;
                        startCueDirection = controller.getViewDirection();
                        cueTiltStart = controller.getViewTilt();
                    }
                }
                break;
        }

        // Clamped after every branch, so drags and zoom-ball clicks cannot push the tilt out of
        // range.
        viewTilt = Mathf.Clamp(viewTilt, getConstants().minCueTilt * Mathf.Deg2Rad,
            getConstants().maxCueTilt * Mathf.Deg2Rad);

        if (controller.getSimType() == BSim.Type.spin)
        {
            TweakPanel tweakPanel = guiGame.tweakPanel.gameObject.GetComponent<TweakPanel>();
            input.spinAngle = tweakPanel.directionTool.getAngle();
            input.spinStrength = tweakPanel.spinSlider.value;
            input.shotType = tweakPanel.getShotType();
            input.power = guiGame.powerSlider.value;
        }
        else
        {
            input.spinAngle = 0.0f;
            input.spinStrength = 0.0f;
            input.shotType = BShotType.straight;
            input.power = guiGame.basicPowerSlider.value;
        }
        // Squaring gives finer control at low power: 0.5 becomes 0.25, while 1 stays 1.
        input.power *= input.power;
        input.ballViewDirection = viewDirection;
        input.ballViewTilt = viewTilt;

        // True while Space is held or when a GUI shoot press was latched since the last frame.
        input.shoot = Input.GetKey(KeyCode.Space);

        // helps with high updata rate
        input.shoot |= guiInput.shoot;

        input.zoom = zoom;

        input.targetLineOn = guiGame.lineButton.isOn();
        input.renderType = guiGame.billboardButton.isOn() ? BRenderType.billboard : BRenderType.mesh;
        input.changeCamera = guiInput.changeCamera;
        // Requestor answers are forwarded only while a controller popup is shown, so the exit
        // requestor's buttons do not reach the game.
        if (currentPopup != null)
        {
            input.requestorOkay = guiGame.requestor.isButtonOkayChosen();
            input.requestorCancel = guiGame.requestor.isButtonCancelChosen();
        }

        controller.setHumanInput(input);
    }

    private void setMouseMode(MouseMode _mouseMode)
    {
        mouseMode = _mouseMode;
    }

    /// <summary>
    /// HUD i shows player i; the player's desc.id is used as an index into main.profiles.
    /// </summary>
    void updateHud()
    {
        for (int i = 0; i < guiGame.huds.Length; ++i)
        {
            RenderHudPlayer hud = guiGame.huds[i];
            BPlayer p = controller.getPlayer(i);
            hud.set(main.profiles[p.desc.id].shortName, controller.getScoreLine(i),
                i == 0 /*left side*/);
        }

        // Each information icon is shown only while the controller's icon list contains it.
        List<BGameIcons> icons = controller.getIcons();
        guiGame.informationIcons.freeBall.gameObject.SetActive(icons.Contains(BGameIcons.freeBall));
        guiGame.informationIcons.snooker.gameObject.SetActive(icons.Contains(BGameIcons.snookerModeSwitch));
        guiGame.informationIcons.moveCueBall.gameObject.SetActive(icons.Contains(BGameIcons.moveCueBall));
        guiGame.ballRack.setList(controller.getPockettedBalls());
    }

    /// <summary>
    /// Sets the camera request that updateInput forwards on the next frame; guiInput.reset() then
    /// clears it.
    /// </summary>
    public void onViewCue()
    {
        guiInput.changeCamera = 0;
    }

    public void onViewTable()
    {
        guiInput.changeCamera = 1;
    }
    public void onViewFixedCamera()
    {
        guiInput.changeCamera = 3;
    }
    /// <summary>
    /// Arms or disarms zoom-ball picking; the next ball click in the play area uses it and clears
    /// it.
    /// </summary>
    public void onViewZoomBall()
    {
        guiZoomBall = !guiZoomBall;
    }

    /// <summary>
    /// Holds the button state so the zoom keeps changing every frame until release.
    /// </summary>
    public void onZoomIn(bool isDown)
    {
        guiZoomIn = isDown;
    }

    public void onZoomOut(bool isDown)
    {
        guiZoomOut = isDown;
    }

    public void onGuiShoot()
    {
        guiInput.shoot = true;
    }

}

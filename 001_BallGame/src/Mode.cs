using UiStuff;
using UnityEngine;
using UnityEngine.UI;

// a base class that defines the behaviour of a game mode
public class Mode : MonoBehaviour
{
    public Mode()
    {
    }

    #region MonoBehaviour

    private void Awake()
    {
        // Unity message methods are forwarded to virtual lower-case methods so that subclasses
        // override those instead.
        awake();
    }

    private void Start()
    {
        start();
    }

    private void Update()
    {
        update();
    }

    private void FixedUpdate()
    {
        fixedUpdate();
    }

    #endregion MonoBehaviour

    #region public

    #region abstract

    public virtual string getName()
    {
        return "?";
    }

    #endregion abstract

    #region refresh

    // daughter classes override this but make sure they run the base class method
    public virtual void update()
    {
        // Overrides must call the base method, otherwise refreshColors stops running each frame.
        refreshColors();
    }

    public virtual void refreshColors()
    {
    }

    // daughter classes override this
    public virtual void fixedUpdate()
    {
    }

    // overriden by daughter classes
    public virtual void start()
    {
    }

    public virtual void enter()
    {
    }

    public virtual void exit()
    {
    }

    public virtual void awake()
    {
    }

    #endregion refresh

    #region Gui and interaction

    public virtual void enableGui(bool _enable)
    {
    }

    public virtual void enableInteraction(bool _enable)
    {
    }

    #endregion Gui and interaction

    #region escape

    /// <summary>
    /// The mode reports whether it has ended. The base mode never ends by itself.
    /// </summary>
    public virtual bool isFinished()
    {
        return false;
    }

    public virtual void refreshText()
    {
    }

    public virtual bool onEscape()
    {
        return false;
    }

    #endregion escape

    #endregion public
}

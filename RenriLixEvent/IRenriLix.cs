using System;

namespace RenriLix
{
    public delegate void ENavigateComplete2EventHandler(object sender, ENavigateComplete2EventArgs e);
    public delegate void EBeforeNavigate2EventHandler(object sender, EBeforeNavigate2EventArgs e);
    public delegate void EDocumentCompleteEventHandler(object sender, EDocumentCompleteEventArgs e);
    public delegate void EWindowEventHandler(object sender, EWindowEventArgs e);

    /// <summary>
    /// What the agent offers to SSO scripts: the browser and window events they subscribe to in
    /// eventInit, and the logon mode of the session. Each raiser calls the scripts' handlers in
    /// the order they subscribed, all with the same args, so a later script sees the changes of an
    /// earlier one.
    /// </summary>
    public abstract class IRenriLix : MarshalByRefObject
    {
        public event ENavigateComplete2EventHandler ENavigateComplete2;
        public event EBeforeNavigate2EventHandler EBeforeNavigate2;
        public event EDocumentCompleteEventHandler EDocumentComplete;
        public event EWindowEventHandler EWindow;

        /// <summary>
        /// Milliseconds between two window events.
        /// </summary>
        public int windowEventInterval = 1000;

        public abstract IInterOp.LogonMode getLogonMode();

        public void OnENavigateComplete2(ENavigateComplete2EventArgs e)
        {
            if (ENavigateComplete2 != null)
                ENavigateComplete2(this, e);
        }
        public void OnEBeforeNavigate2(EBeforeNavigate2EventArgs e)
        {
            if (EBeforeNavigate2 != null)
                EBeforeNavigate2(this, e);
        }
        public void OnEDocumentComplete(EDocumentCompleteEventArgs e)
        {
            if (EDocumentComplete != null)
                EDocumentComplete(this, e);
        }
        public void OnEWindow(EWindowEventArgs e)
        {
            if (EWindow != null)
                EWindow(this, e);
        }
        /// <summary>
        /// True while a script listens to the window event, so the agent polls only then.
        /// </summary>
        public bool EWindowUsed()
        {
            return EWindow != null;
        }
    }

    /// <summary>
    /// Base class of an SSO script: Foo.cs declares the class RenriLix.Foo, derived from this,
    /// and subscribes to the events it needs in eventInit.
    /// </summary>
    public abstract class SSOScript : MarshalByRefObject
    {
        public string typeName;
        public string fileVersion;

        public abstract void eventInit(IRenriLix renriLix, Log log);
    }

    public class ENavigateComplete2EventArgs : EventArgs
    {
        public object sender;
        public object e;
    }

    /// <summary>
    /// Handlers may change URL or Headers, or set Cancel; the browser gets the values back.
    /// </summary>
    public class EBeforeNavigate2EventArgs : EventArgs
    {
        public object pDisp;
        public object URL;
        public object Flags;
        public object TargetFrameName;
        public object PostData;
        public object Headers;
        public bool Cancel;
    }

    public class EDocumentCompleteEventArgs : EventArgs
    {
        public object pDisp;
        public object URL;
    }

    public class EWindowEventArgs : EventArgs
    {
    }
}

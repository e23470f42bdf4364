using System;
using System.Windows.Forms;

namespace SharpAccessory.GenericBusinessClient.VisualComponents
{
    /// <summary>
    /// Represents the base of a program control: it creates the inner control that holds the
    /// program's user-interface and places it in a parent.
    /// </summary>
    public abstract class ProgramControlBase : IDisposable
    {
        #region Fields

        /// <summary>
        /// Stores the inner control.
        /// </summary>
        private ControlExEx innerControl;

        /// <summary>
        /// Stores the exit requested event.
        /// </summary>
        private EventHandler exitRequested;

        /// <summary>
        /// Stores the text changed event.
        /// </summary>
        private EventHandler textChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets how the inner control docks in its parent.
        /// </summary>
        public DockStyle Dock
        {
            get
            {
                // Dock and Parent forward to the inner control, which the constructor creates, so
                // they never see a null field; after Dispose they reach a disposed control.
                return innerControl.Dock;
            }
            set
            {
                innerControl.Dock = value;
            }
        }

        /// <summary>
        /// Gets or sets the parent of the inner control.
        /// </summary>
        public Control Parent
        {
            get
            {
                return innerControl.Parent;
            }
            set
            {
                innerControl.Parent = value;
            }
        }

        /// <summary>
        /// Gets the inner control.
        /// </summary>
        protected ControlExEx InnerControl
        {
            get
            {
                return innerControl;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs if the program is asked to exit.
        /// </summary>
        public event EventHandler ExitRequested
        {
            add
            {
                exitRequested += value;
            }
            remove
            {
                exitRequested -= value;
            }
        }

        /// <summary>
        /// Occurs if the text of the program has been changed.
        /// </summary>
        public event EventHandler TextChanged
        {
            add
            {
                textChanged += value;
            }
            remove
            {
                textChanged -= value;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgramControlBase"/> class.
        /// </summary>
        protected ProgramControlBase()
        {
            // Created here, before any derived constructor body runs, so subclasses can already
            // fill InnerControl in their own constructors.
            innerControl = new ControlExEx();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Releases the inner control.
        /// </summary>
        public virtual void Dispose()
        {
            // Overrides must call this base method, or the inner control and the handles it owns
            // stay alive.
            innerControl.Dispose();
        }

        /// <summary>
        /// Raises the <see cref="ExitRequested"/> event.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected void OnExitRequested(EventArgs e)
        {
            // Handlers get this object as sender, not the inner control, and run on the thread
            // that calls this method.
            if (exitRequested != null)
            {
                exitRequested(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="TextChanged"/> event.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected void OnTextChanged(EventArgs e)
        {
            // Raised only when a handler is attached; nothing is queued for handlers added later.
            if (textChanged != null)
            {
                textChanged(this, e);
            }
        }

        #endregion
    }
}

using System;
using System.Windows.Forms;  //required to work with Winforms components
using System.ComponentModel; //this is required for your UserControl
using System.Security.Permissions; //Required for Security permission

namespace IBM.Profiler.Visualizer
{
    /// <summary>
    /// Rich text box that can ignore mouse button presses while still taking focus, showing the No
    /// cursor while that filter is on.
    /// </summary>
    public class SveRichTextBox : RichTextBox
    {
        #region Private Fields
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONDBLCLK = 0x0203;
        private const int WM_RBUTTONDOWN = 0x0204;
        private const int WM_MBUTTONDOWN = 0x0207;

        private bool filterMouseClickMessages = false;
        private IContainer components;
        #endregion

        #region Constructors
        public SveRichTextBox()
        {
            InitializeComponent();
        }
        #endregion

        #region Public Properties

        //Indicates if Click,DoubleClick,MouseDown,MouseUp, whould be filtered  //It can be set either in the designer or runtime
        public bool FilterMouseClickMessages
        {
            get { return filterMouseClickMessages; }
            set { filterMouseClickMessages = value; }
        }
        #endregion

        #region Events
             
        //This is the wndproc of the Edit control, this control derives from it, and here what we basically
        //try to do is to filter some messages and prevent the base.WndProc(ref m); that apply the message to the control

        [SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)                       //Examine the Windows Message 
            {
                //That is Mouse Messages
                case WM_LBUTTONDOWN:
                case WM_LBUTTONDBLCLK:
                case WM_RBUTTONDOWN:
                case WM_MBUTTONDOWN:
                    {
                        // Only button-down and left double-click messages are dropped; button-up
                        // and move messages still reach the base, so MouseUp and MouseMove keep
                        // firing.
                        if (FilterMouseClickMessages)//If we want to Filter this messages
                        {
                            // The dropped message never reaches the base, so the caret and
                            // selection stay put; focus is still taken so keyboard input lands
                            // here.
                            base.Focus();
                            break;                      // break without applying the control specific WndProc		    
                        }

                        base.WndProc(ref m);            //else do the default behavior
                        break;
                    }

                default:                            //For any other message, apply the base.WndProc
                    {
                        base.WndProc(ref m);
                        break;
                    }
            }
        }

       
        /// <summary>
        /// Also wired to MouseUp and MouseDown, so the cursor is set again after each click. While
        /// filtering, dropped button-down messages raise no MouseDown.
        /// </summary>
        void SveRichTextBox_MouseEnter(object sender, EventArgs e)
        {
            ChangeCursorStyle(FilterMouseClickMessages);
        }

        void SveRichTextBox_MouseLeave(object sender, EventArgs e)
        {
            if (FilterMouseClickMessages)                    //if we have to filter messages
                ChangeCursorStyle(!FilterMouseClickMessages); //revert back to default behavior, which is change the Mouse View to Arrow
        }

        void ChangeCursorStyle(bool shouldOverrideCursor)
        {
            Cursor = (shouldOverrideCursor) ? Cursors.No : Cursors.Default; //change cursor to the UI-Consistant NoCursor Cursor - this is used in VS 
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Initialize Control and Control Events
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // SveRichTextBox
            // 
            this.MouseEnter += this.SveRichTextBox_MouseEnter;
            this.MouseUp += this.SveRichTextBox_MouseEnter;
            this.MouseLeave += this.SveRichTextBox_MouseLeave;
            this.MouseDown += this.SveRichTextBox_MouseEnter;
            this.ResumeLayout(false);
        }

        #endregion               
    }
}

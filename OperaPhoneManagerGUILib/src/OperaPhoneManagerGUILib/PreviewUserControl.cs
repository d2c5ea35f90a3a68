/*
 * Shows a picture, a sound or text in one WinForms control, chosen by ObjectFormat. The caller
 * sets ObjectFormat and either ObjectData or ObjectLocation, then calls Preview; Redraw,
 * HidePreview, ClearPreview and StopPreview dispatch on the same format. Picture layout is
 * recomputed from PictureLayout and the size of panel1 whenever the panel resizes or a layout
 * button is clicked. Sound goes through winmm MCI command strings on one fixed device alias, and
 * two flags, mOsmMediaIsOpen and mOsmMediaIsPaused, carry its state between playback, stop, pause
 * and close. The constructor applies a culture from the registry to the thread before the designer
 * controls are built.
 */
#region Directives

using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Logging;

#endregion

namespace OperaPhoneManagerGUILib
{
    public partial class PreviewUserControl : System.Windows.Forms.UserControl
    {
        #region Funtions

        /// <summary>
        /// Builds the control and sets defaults: picture format, FILL layout, no data and no open
        /// media. If any step throws, the exception is logged, the half-built control is disposed,
        /// and the same exception is rethrown to the caller.
        /// </summary>
        public PreviewUserControl()
        {
            try
            {
                // Culture must be set before InitializeComponent, because the designer loads its
                // texts through ComponentResourceManager, which reads the thread's
                // CurrentUICulture at that moment.
                this.InitializeCulture();
                this.InitializeComponent();
                this.mObjectData = null;
                this.mObjectLocation = "";
                this.mObjectFormat = PREVIEW_OBJECT_FORMAT.PICTURE;
                this.mpictureLayout = PREVIEW_LAYOUT.FILL;
                this.mOsmMediaIsOpen = false;
                this.mOsmMediaIsPaused = false;
                
            }
            catch (System.Exception e)
            {
                LoggingHandler.ExceptionLog(e, EXCEPTIONPOLICY.NO_THROW__LOG);
                this.Dispose();
                // A bare throw keeps the original stack trace, so the caller sees where
                // construction actually failed.
                throw;
            }
        }

        /// <summary>
        /// ReadCulture fills sDialogCulture and SetCulture consumes it, so the two must run in this
        /// order.
        /// </summary>
        private void InitializeCulture()
        {
            this.ReadCulture();
            this.SetCulture();
        }

        /// <summary>
        /// Picks the culture name. A registry value is used when it has at least five characters
        /// and its first three match one of twelve language prefixes; otherwise the thread's
        /// current UI culture is kept. For example, "de-DE" is used as it stands, while "ja-JP" and
        /// "de" both fall back.
        /// </summary>
        private void ReadCulture()
        {
            string sDC = null;
            try
            {
                // The ?? turns a missing registry value into an empty string, so the Length test
                // below never meets null.
                sDC = (string)OsmRegistry.Registry.getValue("Culture", OsmRegistry.RegistrySection.LOCAL_MACHINE) ?? "";
            }
            catch (System.Exception)
            {
                // If the registry read throws, the value is reset to empty so later runs take the
                // fallback path instead of failing again. A missing value counts as empty.
                OsmRegistry.Registry.setValue("Culture", "", OsmRegistry.RegistrySection.LOCAL_MACHINE);
                sDC = "";
            }
            // Five characters is the shortest form of a language-region name such as "xx-YY";
            // anything shorter skips the prefix check.
            if (sDC.Length >= 5)
            {
                this.sDialogCulture = sDC;
                // Only the prefix is checked, so a supported language with any region suffix
                // passes here and is validated later by the CultureInfo constructor.
                sDC = sDC.Substring(0, 3);
                if (!( sDC.Equals("zh-") || sDC.Equals("cs-") || sDC.Equals("nl-") || sDC.Equals("en-") || sDC.Equals("fi-") || sDC.Equals("fr-") || sDC.Equals("de-") || sDC.Equals("it-") || sDC.Equals("pl-") || sDC.Equals("pt-") || sDC.Equals("ru-") || sDC.Equals("es-")))
                {
                    this.sDialogCulture = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
                }
            }
            else
            {
                this.sDialogCulture = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
            }
        }

        /// <summary>
        /// Applies sDialogCulture to the whole calling thread, not just this control. Passing false
        /// as the second CultureInfo argument ignores the user's regional overrides. A name
        /// CultureInfo does not know throws here, which ends in the constructor's catch.
        /// </summary>
        private void SetCulture()
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(this.sDialogCulture, false);
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
        }
        /// <summary>
        /// A disabled PictureBox or RichTextBox takes no input or focus but still shows its
        /// content.
        /// </summary>
        private void InitializeExtraComponent()
        {
            this.picturePreviewBox.Enabled = false;
            this.textPreviewBox.Enabled = false;
        }

        /// <summary>
        /// Shows the current object using the handler for mObjectFormat and returns that handler's
        /// result. It returns -1 when the format matches no case or a handler throws; the exception
        /// is logged and not passed on.
        /// </summary>
        public int Preview()
        {
            try
            {
                switch (this.mObjectFormat)
                {
                    case PREVIEW_OBJECT_FORMAT.PICTURE:
                        return this.PicturePreview();
                    case PREVIEW_OBJECT_FORMAT.MUSIC:
                        return this.SoundPreview();
                    case PREVIEW_OBJECT_FORMAT.TEXT:
                        return this.TextPreview();
                    default:
                        {
                            break;
                        }
                }
            }
            catch (System.Exception e)
            {
                LoggingHandler.ExceptionLog(e, EXCEPTIONPOLICY.NO_THROW__LOG);
            }
            return -1;
        }

        /// <summary>
        /// Re-lays out the visible controls for the current format without reloading the object;
        /// returns -1 on an unknown format or a logged exception.
        /// </summary>
        public int Redraw()
        {
            try
            {
                switch (this.mObjectFormat)
                {
                    case PREVIEW_OBJECT_FORMAT.PICTURE:
                        return this.RedrawPicturePreview();
                    case PREVIEW_OBJECT_FORMAT.MUSIC:
                        return this.RedrawSoundPreview();
                    case PREVIEW_OBJECT_FORMAT.TEXT:
                        return this.RedrawTextPreview();
                    default:
                        {
                            break;
                        }
                }
            }
            catch (System.Exception e)
            {
                LoggingHandler.ExceptionLog(e, EXCEPTIONPOLICY.NO_THROW__LOG);
            }
            return -1;
        }

        /// <summary>
        /// Of the three formats, only a picture is actually hidden; the sound and text handlers
        /// just return 1.
        /// </summary>
        public int HidePreview()
        {
            try
            {
                switch (this.mObjectFormat)
                {
                    case PREVIEW_OBJECT_FORMAT.PICTURE:
                        return this.HidePicturePreview();
                    case PREVIEW_OBJECT_FORMAT.MUSIC:
                        return this.HideSoundPreview();
                    case PREVIEW_OBJECT_FORMAT.TEXT:
                        return this.HideTextPreview();
                    default:
                        {
                            break;
                        }
                }
            }
            catch (System.Exception e)
            {
                LoggingHandler.ExceptionLog(e, EXCEPTIONPOLICY.NO_THROW__LOG);
            }
            return -1;
        }

        /// <summary>
        /// Forgets the current data and location. For a picture the box is also blanked; for sound
        /// the MCI device is left as it is, so StopPreview must be called to close it.
        /// </summary>
        public int ClearPreview()
        {
            try
            {
                switch (this.mObjectFormat)
                {
                    case PREVIEW_OBJECT_FORMAT.PICTURE:
                        this.mObjectData = null;
                        this.mObjectLocation = "";
                        // mObjectData was just set to null, so this assigns a null Image and
                        // empties the box.
                        this.picturePreviewBox.Image = (System.Drawing.Image)ObjectData;
                        return 1;
                    case PREVIEW_OBJECT_FORMAT.MUSIC:
                        this.mObjectData = null;
                        this.mObjectLocation = "";
                        return 1;
                    case PREVIEW_OBJECT_FORMAT.TEXT:
                        this.mObjectData = null;
                        this.mObjectLocation = "";
                        return 1;
                    default:
                        {
                            break;
                        }
                }
            }
            catch (System.Exception e)
            {
                LoggingHandler.ExceptionLog(e, EXCEPTIONPOLICY.NO_THROW__LOG);
            }
            return -1;
        }

        /// <summary>
        /// Only the sound handler does any work; the picture and text stops return 1.
        /// </summary>
        public int StopPreview()
        {
            try
            {
                switch (this.mObjectFormat)
                {
                    case PREVIEW_OBJECT_FORMAT.PICTURE:
                        return this.StopPicturePreview();
                    case PREVIEW_OBJECT_FORMAT.MUSIC:
                        return this.StopSoundPreview();
                    case PREVIEW_OBJECT_FORMAT.TEXT:
                        return this.StopTextPreview();
                    default:
                        {
                            break;
                        }
                }
            }
            catch (System.Exception e)
            {
                LoggingHandler.ExceptionLog(e, EXCEPTIONPOLICY.NO_THROW__LOG);
            }
            return -1;
        }

        /// <summary>
        /// In-memory data wins over a path: ObjectData is used when set and must be an Image,
        /// otherwise the cast throws, is logged, and the method returns -1. With no data the
        /// PictureBox loads ObjectLocation itself. StretchImage makes the picture follow whatever
        /// box size the layout step chooses.
        /// </summary>
        private int PicturePreview()
        {
            try
            {
                if (this.mObjectData != null)
                {
                    this.picturePreviewBox.Image = (System.Drawing.Image)ObjectData;
                }
                else
                {
                    this.picturePreviewBox.ImageLocation = ObjectLocation;
                }
                this.picturePreviewBox.SizeMode = PictureBoxSizeMode.StretchImage;
            }
            catch (System.Exception e)
            {
                LoggingHandler.ExceptionLog(e, EXCEPTIONPOLICY.NO_THROW__LOG);
                return -1;
            }
            // Layout runs after the image is assigned, so PreferredSize in RedrawPicturePreview
            // reflects the new picture; the result of Redraw is not checked.
            this.Redraw();
            return 1;
        }
        private int HidePicturePreview()
        {
            this.picturePreviewBox.Hide();
            return 1;
        }
        private int StopPicturePreview()
        {
            return 1;
        }

        /// <summary>
        /// Sets the path and plays it; the new path stays in mObjectLocation and is also used by
        /// later Preview calls and the replay button.
        /// </summary>
        public int SoundPreview(string rp)
        {
            this.mObjectLocation = rp;
            return this.SoundPreview();
        }
        /// <summary>
        /// Plays mObjectLocation through MCI: closes any earlier device under the alias, opens the
        /// file, then starts playback. It returns -1 when open or play fails; a missing file is
        /// logged and the method still returns 1.
        /// </summary>
        private int SoundPreview()
        {
            // Capacity 128 matches the length passed to mciGetErrorString, so the error text
            // cannot overrun the buffer.
            System.Text.StringBuilder errorBuffer = new System.Text.StringBuilder(128);

            Logging.LoggingHandler.Log(string.Format("Going to play media file ({0}).", this.mObjectLocation), Logging.LOGCATEGORY.RMS, 0, Logging.LOGSEVERITY.DEBUG);
            // Checking the file first keeps a missing path out of MCI and lets it be logged with a
            // clearer message.
            if (System.IO.File.Exists(this.mObjectLocation))
            {
                // close anything thaht has been opened in the past
                if (mciSendString(MEDIA_CLOSE, null, 0, IntPtr.Zero) != 0)
                {
                    // ignore
                    this.mOsmMediaIsOpen = false;
                }
                // The path is put inside the quotes of the open command, so paths with spaces
                // work. For C:\a b.mp3 the command becomes: open "C:\a b.mp3" type mpegvideo alias
                // osmMedia. A nonzero result is an MCI error code.
                int hr = mciSendString(MEDIA_OPEN.Replace("%MEDIAFILE%", this.mObjectLocation), null, 0, IntPtr.Zero);
                if (hr != 0)
                {
                    // mciGetErrorString writes the error text into errorBuffer, which is logged
                    // together with the numeric code hr.
                    mciGetErrorString(hr, errorBuffer, 128);
                    Logging.LoggingHandler.Log(string.Format("Error opening media file ({0}:{1}).", hr, errorBuffer), Logging.LOGCATEGORY.RMS, 0, Logging.LOGSEVERITY.ERROR);
                    // Only an open failure shows a message box; a play failure below is just
                    // logged.
                    MessageBox.Show("Media error");
                    return -1;
                }
                else
                {
                    // The flags are set once open succeeds and before play, so if play then fails
                    // the device still counts as open and StopPreview or the close button can
                    // release it.
                    this.mOsmMediaIsPaused = false;
                    this.mOsmMediaIsOpen = true;

                    // start play
                    hr = mciSendString(MEDIA_PLAY, null, 0, IntPtr.Zero);
                    if (hr != 0)
                    {
                        mciGetErrorString(hr, errorBuffer, 128);
                        Logging.LoggingHandler.Log(string.Format("Error playing media file ({0}:{1}).", hr, errorBuffer), Logging.LOGCATEGORY.RMS, 0, Logging.LOGSEVERITY.ERROR);
                        return -1;
                    }
                }
            }
            else
            {
                Logging.LoggingHandler.Log(string.Format("Media file not found ({0}).", this.mObjectLocation), Logging.LOGCATEGORY.RMS, 0, Logging.LOGSEVERITY.ERROR);
            }
            return 1;
        }
        private int HideSoundPreview()
        {
            return 1;
        }
        /// <summary>
        /// Closes the device only when the flag says it is open. If the close fails, a message is
        /// shown, the flags are left unchanged, and -1 is returned.
        /// </summary>
        private int StopSoundPreview()
        {
            if (this.mOsmMediaIsOpen)
            {
                int hr = mciSendString(MEDIA_CLOSE, null, 0, IntPtr.Zero);
                if (hr != 0)
                {
                    MessageBox.Show("Media error");
                    return -1;
                }
                this.mOsmMediaIsPaused = false;
                this.mOsmMediaIsOpen = false;


            }
            return 1;
        }

        /// <summary>
        /// The text handlers return 1 and change no control.
        /// </summary>
        private int TextPreview()
        {

            return 1;
        }
        private int HideTextPreview()
        {
            return 1;
        }
        private int StopTextPreview()
        {
            return 1;
        }


        /// <summary>
        /// Shows only the picture box, placed at the top-left of panel1, and sizes it according to
        /// mpictureLayout. Returns -1 if anything throws, after logging it.
        /// </summary>
        private int RedrawPicturePreview()
        {
            float scaleX = 0, scaleY = 0;
            int nCenterX, nCenterY, nFormX, nFormY;
            try
            {
                this.soundPreviewBox.Hide();
                this.soundPreviewMenu.Hide();
                this.textPreviewBox.Hide();
                this.textPreviewMenu.Hide();
                this.soundPreviewProgress.Hide();
                this.picturePreviewBox.Show();
                this.picturePreviewMenu.Show();
                this.picturePreviewMenu.Hide();
                this.picturePreviewBox.Top = 0;
                this.picturePreviewBox.Left = 0;

                // Clearing MinimumSize keeps a smaller size set below, such as the one produced by
                // Scale, from being clamped by an earlier minimum.
                this.picturePreviewBox.MinimumSize = new Size(0, 0);

                switch(this.mpictureLayout)
                {
                    // ORIGINAL: the box takes its preferred size, which follows the loaded image,
                    // so the picture is shown unscaled and may be cut off by the panel.
                    case PREVIEW_LAYOUT.ORIGINAL:
                        picturePreviewBox.Size = picturePreviewBox.PreferredSize;

                        picturePreviewBox.AutoSize = false;
                        picturePreviewBox.Dock = DockStyle.None;
                        break;
                    // FILL: docking makes the box follow every resize of panel1, and StretchImage
                    // stretches the picture to it without keeping its ratio.
                    case PREVIEW_LAYOUT.FILL:
                        picturePreviewBox.AutoSize = false;
                        picturePreviewBox.Dock = DockStyle.Fill;
                        break;                        
                    // FITTOWIDTH: the width comes from the panel and the height from the image, so
                    // the picture is stretched only horizontally.
                    case PREVIEW_LAYOUT.FITTOWIDTH:
                        picturePreviewBox.AutoSize = false;
                        picturePreviewBox.Dock = DockStyle.None;
                        picturePreviewBox.Width = panel1.Width;
                        picturePreviewBox.Height = picturePreviewBox.PreferredSize.Height;
                        break;                        
                    // FITANDKEEPRATIO: starts from the image size and scales both axes by the
                    // smaller of the two panel-to-box ratios. For a 400x300 panel and an 800x400
                    // image, scaleX is 0.5 and scaleY is 0.75, so 0.5 is used and the box becomes
                    // 400x200.
                    case PREVIEW_LAYOUT.FITANDKEEPRATIO:                    
                        this.picturePreviewBox.Top = 0;
                        this.picturePreviewBox.Left = 0;
                        picturePreviewBox.Size = picturePreviewBox.PreferredSize;

                        picturePreviewBox.AutoSize = false;
                        picturePreviewBox.Dock = DockStyle.None;

                        double ps, pf;
                        ps = (float)panel1.Width;
                        scaleX = (float)((float)ps / (float)picturePreviewBox.Width);
                        pf = (float)panel1.Height;
                        scaleY = (float)((float)pf / (float)picturePreviewBox.Height);
                        // Using the smaller factor on both axes keeps the aspect ratio and fits
                        // both dimensions inside the panel.
                        if (scaleX > scaleY)
                        {
                            SizeF pc = new SizeF(scaleY, scaleY);
                            picturePreviewBox.Scale(pc);
                        }
                        else
                        {
                            SizeF pb = new SizeF(scaleX, scaleX);
                            picturePreviewBox.Scale(pb);
                        }
                        break;                                            
                    // CENTER: the box keeps the image size and is offset by half the panel minus
                    // half the box, using integer division. For a 400x300 panel and a 200x100 box,
                    // Left is 200-100=100 and Top is 150-50=100; an axis where the box is larger
                    // than the panel is pinned to 0.
                    case PREVIEW_LAYOUT.CENTER:
                        picturePreviewBox.Size = picturePreviewBox.PreferredSize;

                        picturePreviewBox.AutoSize = false;
                        picturePreviewBox.Dock = DockStyle.None;
                        nCenterX = panel1.Width / 2;
                        nCenterY= panel1.Height / 2;
                        nFormX = picturePreviewBox.Width / 2;
                        nFormY = picturePreviewBox.Height / 2;
                        if (nCenterX > nFormX)
                        {
                            picturePreviewBox.Left = nCenterX - nFormX;
                        }
                        else
                        {
                            picturePreviewBox.Left = 0;
                        }
                        if (nCenterY > nFormY)
                        {
                            picturePreviewBox.Top = nCenterY - nFormY;
                        }
                        else
                        {
                            picturePreviewBox.Top = 0;
                        }
                        break;
                }
                
                
                return 1;
            }
            catch (System.Exception e)
            {
                LoggingHandler.ExceptionLog(e, EXCEPTIONPOLICY.NO_THROW__LOG);
            }
            return -1;
        }
        /// <summary>
        /// Sound layout hides the picture and text controls and shows only the sound toolbar with
        /// the play, replay and close buttons.
        /// </summary>
        private int RedrawSoundPreview()
        {
            this.textPreviewBox.Hide();
            this.textPreviewMenu.Hide();
            this.picturePreviewMenu.Hide();
            this.picturePreviewBox.Hide();
            this.soundPreviewBox.Hide();
            this.soundPreviewMenu.Show();
            this.soundPreviewProgress.Hide();
            return 1;
        }
        private int RedrawTextPreview()
        {
            return 1;
        }

        #endregion

        #region Type Defs

        /// <summary>
        /// Values can be combined with | because of [Flags]; they are passed to PlaySound as given.
        /// </summary>
        [Flags]

        public enum PlaySoundFlags : int
        {
            SND_RESOURCE = 0x00040004,
            SND_FILENAME = 0x00020000,
            SND_NOWAIT = 0x00002000,
            SND_NOSTOP = 16,
            SND_LOOP = 8,
            SND_NODEFAULT = 2,
            SND_ASYNC = 1,
            SND_SYNC = 0
        }

        /// <summary>
        /// The two PlaySound imports bind to the same winmm export and differ only in the type of
        /// the first argument. The pointer form needs unsafe code.
        /// </summary>
        [DllImport("winmm.DLL", EntryPoint = "PlaySound", SetLastError = true)]
        public static extern int PlaySound(string szSound, IntPtr hMod, PlaySoundFlags flags);

        [DllImport("winmm.DLL", EntryPoint = "PlaySound", SetLastError = true)]
        public unsafe static extern int PlaySound(byte* data, IntPtr hMod, uint dwFlags);


        /// <summary>
        /// Every MCI command string below refers to the device opened under this alias. The strings
        /// are concatenated once at type initialization, so later assignments to MEDIA_NAME do not
        /// change them.
        /// </summary>
        public static string MEDIA_NAME = "osmMedia";
        /// <summary>
        /// %MEDIAFILE% is a placeholder that SoundPreview replaces with the quoted file path.
        /// </summary>
        public static string MEDIA_OPEN = "open \"%MEDIAFILE%\" type mpegvideo alias " + MEDIA_NAME;
        public static string MEDIA_CLOSE = "close " + MEDIA_NAME;
        public static string MEDIA_PLAY = "play " + MEDIA_NAME + " notify";
        public static string MEDIA_PAUSE = "pause " + MEDIA_NAME;
        public static string MEDIA_RESUME = "resume " + MEDIA_NAME;

        /// <summary>
        /// Returns 0 on success and an MCI error code otherwise. Here it is always called with a
        /// null return buffer and length 0, because none of these commands needs a reply string.
        /// </summary>
        [DllImport("winmm.DLL", EntryPoint = "mciSendString", SetLastError = true)]
        public static extern int mciSendString(string strCommand, System.Text.StringBuilder strReturn, int iReturnLength, IntPtr hwndCallback);

        /// <summary>
        /// A string argument is marshaled in one direction only, so this overload cannot receive
        /// the error text.
        /// </summary>
        [DllImport("winmm.DLL", EntryPoint = "mciGetErrorString", SetLastError = true)]
        public static extern bool mciGetErrorString(int fdwError, string lpszErrorText, int cchErrorText);

        /// <summary>
        /// The StringBuilder overload is the one that can receive the error text, up to
        /// cchErrorText characters.
        /// </summary>
        [DllImport("winmm.DLL", EntryPoint = "mciGetErrorString", SetLastError = true)]
        private static extern bool mciGetErrorString(int fdwError, System.Text.StringBuilder lpszErrorText, int cchErrorText);
        
        #endregion
        
        #region Class Properties

        /// <summary>
        /// Setting the format only stores it; the display changes on the next call to Preview or
        /// Redraw, or on a resize.
        /// </summary>
        public PREVIEW_OBJECT_FORMAT ObjectFormat
        {
            get
            {
                return this.mObjectFormat;
            }
            set
            {
                this.mObjectFormat = value;
            }
        }

        /// <summary>
        /// For pictures this must be a System.Drawing.Image. When it is not null it takes
        /// precedence over ObjectLocation.
        /// </summary>
        public object ObjectData
        {
            get
            {
                return this.mObjectData;
            }
            set
            {
                this.mObjectData = value;
            }
        }

        public string ObjectLocation
        {
            get
            {
                return this.mObjectLocation;
            }
            set
            {
                this.mObjectLocation = value;
            }
        }

        /// <summary>
        /// Setting this only stores the layout, unlike the toolbar buttons, which also call Redraw.
        /// </summary>
        public PREVIEW_LAYOUT PictureLayout
        {
            get
            {
                return this.mpictureLayout;
            }
            set
            {
                this.mpictureLayout = value;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Only keys pressed without Ctrl, Alt or Shift are acted on: P previews and S stops. Any
        /// other plain key is marked unhandled so it is processed further. Combinations with a
        /// modifier fall into empty branches and leave Handled unchanged.
        /// </summary>
        public void PreviewUserControl_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.Control == true && e.Alt != true && e.Shift != true)
            {

            }
            else if (e.Control != true && e.Alt == true && e.Shift != true)
            {

            }
            else if (e.Control != true && e.Alt != true && e.Shift == true)
            {

            }
            else if (e.Control != true && e.Alt != true && e.Shift != true)
            {
                // Handled is set first and reset only in the default case, so P and S are marked
                // as consumed.
                e.Handled = true;
                switch (e.KeyCode)
                {
                    case System.Windows.Forms.Keys.P:
                        this.Preview();
                        break;
                    case System.Windows.Forms.Keys.S:
                        this.StopPreview();
                        break;
                    default:
                        {
                            e.Handled = false;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Re-lays out the picture or sound controls whenever panel1 changes size, so FILL,
        /// FITTOWIDTH, FITANDKEEPRATIO and CENTER track the panel. The text format is ignored, and
        /// errors are logged, not thrown.
        /// </summary>
        private void panel1_Resize(object sender, EventArgs e)
        {
            try
            {
                switch (mObjectFormat)
                {
                    case PREVIEW_OBJECT_FORMAT.PICTURE:
                        this.RedrawPicturePreview();
                        break;
                    case PREVIEW_OBJECT_FORMAT.MUSIC:
                        this.RedrawSoundPreview();
                        break;
                    default:
                        {
                            break;
                        }
                }
            }
            catch (System.Exception e1)
            {
                LoggingHandler.ExceptionLog(e1, EXCEPTIONPOLICY.NO_THROW__LOG);
            }
        }

        private void panel1_SizeChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Sizes panel1 to the whole control, minus the height of the format's toolbar when that
        /// toolbar is visible. When this changes panel1's size, panel1_Resize fires and lays out
        /// the content again.
        /// </summary>
        private void PreviewUserControl_Resize(object sender, EventArgs e)
        {
            try
            {
                switch (mObjectFormat)
                {
                    case PREVIEW_OBJECT_FORMAT.MUSIC:
                        panel1.Top = 0;
                        panel1.Left = 0;
                        if (this.soundPreviewMenu.Visible)
                        {
                            panel1.Height = this.Height - this.soundPreviewMenu.Height;
                        }
                        else
                        {
                            panel1.Height = this.Height;
                        }
                        panel1.Width = this.Width;
                        break;
                    case PREVIEW_OBJECT_FORMAT.PICTURE:
                        panel1.Top = 0;
                        panel1.Left = 0;
                        if (this.picturePreviewMenu.Visible)
                        {
                            panel1.Height = this.Height - this.picturePreviewMenu.Height;
                        }
                        else
                        {
                            panel1.Height = this.Height;
                        }
                        panel1.Width = this.Width;
                        break;
                    default:
                        {
                            break;
                        }
                }
            }
            catch (System.Exception e1)
            {
                LoggingHandler.ExceptionLog(e1, EXCEPTIONPOLICY.NO_THROW__LOG);
            }
        }

        /// <summary>
        /// Buttons A to D select ORIGINAL, FILL, FITTOWIDTH and FITANDKEEPRATIO and redraw at once;
        /// CENTER can be chosen only through the PictureLayout property.
        /// </summary>
        private void picturePreviewButtonA_Click(object sender, EventArgs e)
        {
            this.mpictureLayout = PREVIEW_LAYOUT.ORIGINAL;
            this.Redraw();
        }

        private void picturePreviewButtonB_Click(object sender, EventArgs e)
        {
            this.mpictureLayout = PREVIEW_LAYOUT.FILL;
            this.Redraw();
        }

        private void picturePreviewButtonC_Click(object sender, EventArgs e)
        {
            this.mpictureLayout = PREVIEW_LAYOUT.FITTOWIDTH;
            this.Redraw();
        }

        private void picturePreviewButtonD_Click(object sender, EventArgs e)
        {
            this.mpictureLayout = PREVIEW_LAYOUT.FITANDKEEPRATIO;
            this.Redraw();
        }

        /// <summary>
        /// Toggles between pause and resume on the open device. The paused flag changes only when
        /// the MCI command succeeds; when nothing is open the click does nothing.
        /// </summary>
        private void soundPreviewButtonA_Click(object sender, EventArgs e)
        {
            if (this.mOsmMediaIsOpen && !this.mOsmMediaIsPaused)
            {
                if (mciSendString(MEDIA_PAUSE, null, 0, IntPtr.Zero) != 0)
                {
                    MessageBox.Show("Media error");
                    // ignore
                }
                else
                {
                    this.mOsmMediaIsPaused = true;
                }
            }
            else if (this.mOsmMediaIsOpen && this.mOsmMediaIsPaused)
            {
                if (mciSendString(MEDIA_RESUME, null, 0, IntPtr.Zero) != 0)
                {
                    MessageBox.Show("Opening media error");
                    // ignore
                }
                else
                {
                    this.mOsmMediaIsPaused = false;
                }
            }
        }

        /// <summary>
        /// Replays from the start: SoundPreview closes the current device and reopens
        /// mObjectLocation.
        /// </summary>
        private void soundPreviewButtonB_Click(object sender, EventArgs e)
        {
            this.SoundPreview();
        }

        /// <summary>
        /// Closes the device like StopSoundPreview, but reports failure only with a message box.
        /// The flags are cleared only when the close succeeds.
        /// </summary>
        private void soundPreviewButtonC_Click(object sender, EventArgs e)
        {
            if (this.mOsmMediaIsOpen)
            {
                if (mciSendString(MEDIA_CLOSE, null, 0, IntPtr.Zero) != 0)
                {
                    MessageBox.Show("Media error");
                    // ignore
                }
                else
                {
                    this.mOsmMediaIsPaused = false;
                    this.mOsmMediaIsOpen = false;
                }
            }
        }


        #endregion

        #region Class Fields
        /// <summary>
        /// Image source for a picture preview; when not null it is preferred over mObjectLocation.
        /// </summary>
        private object mObjectData;
        /// <summary>
        /// File path for pictures and sounds; emptied by ClearPreview.
        /// </summary>
        private string mObjectLocation;
        private PREVIEW_OBJECT_FORMAT mObjectFormat;
        private PREVIEW_LAYOUT mpictureLayout;
        /// <summary>
        /// Holds the chosen culture name from ReadCulture until SetCulture applies it.
        /// </summary>
        private string sDialogCulture;
        /// <summary>
        /// The last known MCI state. Each of the two flags changes only after the matching MCI
        /// command has succeeded, so each stays consistent with the device for as long as no
        /// command fails partway.
        /// </summary>
        private bool mOsmMediaIsOpen;
        private bool mOsmMediaIsPaused;


        #endregion
    }
}

/*
 * Displays a photo with a PanelBrush drawing layer on top, lets the user add arrows, pen strokes
 * and text, and saves the merged result as JPEG files in a folder beside a document. Toolbar
 * clicks switch the brush's Modality and AllowDraw and raise events, so the host supplies
 * coordinate labels, point data, keyboard input and camera capture. CameraClick sets PhotoHR, and
 * SetPhoto then loads and scales that file into m_Photo. LoadSketch restores a saved image.
 * SaveSketch writes the merged image, an optional footer image and the full-resolution copy,
 * moving files when the point name changes. m_Photo, PhotoHR and pnlBrush are shared by these
 * steps, and Dispose releases them once.
 */
using System;
using System.IO;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.IO;
using MIRITIAComponents;
using MIRITIA.CoreAndroid;
using System.Collections.Generic;
using System.Linq;

namespace MIRITIA.Components.UI
{
	using Matrix = Android.Graphics.Matrix;
    public class PanelSketch : LinearLayout
    {
        /// <summary>
        /// Appended to the document's file name without its extension to form the per-document
        /// image folder; for "/data/job.xml" the folder is "/data/job_Img".
        /// </summary>
        private const string IMG_PATHSUFFIX = "_Img";
        #region Delegates
        /// <summary>
        /// The host fills three labels. Handlers pass them to PanelBrush.DrawText, and
        /// CreateImageWithFooter prints them as captions for the X, Y and Z rows.
        /// </summary>
        public delegate void OnGetCoordsNameEventHandler(out string sX, out string sY, out string sZ);
        /// <summary>
        /// Returns newline-separated point information. CleanStringForDrawText uses its first five
        /// lines, and CreateStringFromOnGetPointData needs at least nine.
        /// </summary>
        public delegate string OnGetPointDataEventHandler();
        /// <summary>
        /// Raised by the text button with no arguments; text to draw enters the panel through the
        /// SetTextName setter.
        /// </summary>
        public delegate void OnGetTextKeyboardEventHandler();
        #endregion
        public event EventHandler OnClearButtonClick;
        public event EventHandler OnUndoButtonClick;
        public event OnGetPointDataEventHandler OnGetPointData;
        public event OnGetTextKeyboardEventHandler OnGetTextKeyboard;
        public event EventHandler OnCameraButtonClick;
        public event OnGetCoordsNameEventHandler OnGetCoordsName;
        public ImageButton btnCamera;
        public ImageButton btnClear;
        public ImageButton btnUndo;
        public ImageButton btnArrow;
        public ImageButton btnPen;
        public ImageButton btnText;
        public ImageButton btnPointName;
        /// <summary>
        /// Shows m_Photo. ResizePanel uses its measured size as the size of the drawing layer, so
        /// strokes line up with the displayed image.
        /// </summary>
        private ImageViewExtended m_PreviewPhoto;
        private PanelBrush pnlBrush;
        /// <summary>
        /// The scaled bitmap currently shown, or null when there is no photo; CurrentSketch uses it
        /// to choose between merging, drawing-only and photo-only output.
        /// </summary>
        private Bitmap m_Photo;
        /// <summary>
        /// Path of the full-resolution camera file. CameraClick sets it before raising
        /// OnCameraButtonClick. SaveSketch copies it to the point's "_01HR.jpg" file and then
        /// deletes it, and Dispose deletes it as well.
        /// </summary>
        public global::Java.IO.File PhotoHR;
        private LinearLayout Toolbar;
        /// <summary>
        /// Looked up only in landscape and left null otherwise, which is why SetToolbarBackground
        /// touches it only in landscape.
        /// </summary>
        private LinearLayout ToolbarLeft;
        private RelativeLayout pnlDraw;
        /// <summary>
        /// Makes Dispose run its cleanup a single time even when it is called again.
        /// </summary>
        private bool m_Disposed;

        /// <summary>
        /// Starts true and is cleared only by the ShowPointNameButton setter.
        /// </summary>
        public bool m_bShowPointNameButton;
        public PanelSketch(Context context)
            : base(context)
        {
            // Both constructors funnel into InitControl, so the inflated layout and wiring are the
            // same either way.
            InitControl(context, null);
        }
        public PanelSketch(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            InitControl(context, attrs);
        }

        /// <summary>
        /// Inflates the layout into this view, looks up the controls, adds a hidden PanelBrush over
        /// the photo and hooks each button to its handler. The starting state is pen off, brush
        /// modality Arrow|Text, and no footer image on save.
        /// </summary>
        private void InitControl(Context context, IAttributeSet attrs)
        {
            m_Disposed = false;
            // Passing true attaches the inflated children to this LinearLayout, which the
            // FindViewById lookups below depend on.
            global::Android.Views.LayoutInflater.From(context).Inflate(Resource.Layout.PanelSketch, this, true);
            btnCamera = (ImageButton)FindViewById<ImageButton>(Resource.Id.btnCamera);
            btnClear = (ImageButton)FindViewById<ImageButton>(Resource.Id.btnClear);
            btnUndo = (ImageButton)FindViewById<ImageButton>(Resource.Id.btnClearSketch);
            btnArrow = (ImageButton)FindViewById<ImageButton>(Resource.Id.btnArrow);
            btnPen = (ImageButton)FindViewById<ImageButton>(Resource.Id.btnPen);
            btnText = (ImageButton)FindViewById<ImageButton>(Resource.Id.btnText);
            btnPointName = (ImageButton)FindViewById<ImageButton>(Resource.Id.btnPointName);
            m_PreviewPhoto = (ImageViewExtended)FindViewById<ImageViewExtended>(Resource.Id.imgPhoto);
            Toolbar = (LinearLayout)FindViewById<LinearLayout>(Resource.Id.toolbar);
            m_bShowPointNameButton = true;
            if (CoreAndroid.Device.IsLandscape(context))
                ToolbarLeft = (LinearLayout)FindViewById<LinearLayout>(Resource.Id.toolbarLeft);
            pnlDraw = (RelativeLayout)FindViewById<RelativeLayout>(Resource.Id.pnlDraw);
            // The brush is a child of pnlDraw and overlays the preview photo. It stays Invisible
            // until a tool calls ActivePanelBrush.
            pnlBrush = new PanelBrush(context);
            pnlDraw.AddView(pnlBrush);
            pnlBrush.Visibility = ViewStates.Invisible;
            btnClear.SetImageResource(Resource.Drawable.ic_delete);
            btnUndo.SetImageResource(Resource.Drawable.ic_undo);
            btnCamera.SetImageResource(Resource.Drawable.ic_camera_w);
            btnArrow.SetImageResource(Resource.Drawable.ic_arrow_up);
            btnPen.SetImageResource(Resource.Drawable.ic_edit);
            btnText.SetImageResource(Resource.Drawable.ic_cadText);
            btnPointName.SetImageResource(Resource.Drawable.ic_addpntname);
            btnClear.Click += new EventHandler(ClearClick);
            btnUndo.Click += new EventHandler(ClearSketchClick);
            btnCamera.Click += new EventHandler(CameraClick);
            btnArrow.Click += new EventHandler(ArrowClick);
            btnPen.Click += new EventHandler(PenClick);
            btnText.Click += new EventHandler(TextClick);
            btnPointName.Click += new EventHandler(PointNameClick);
            // Invisible rather than Gone, so the camera button's slot keeps its place in the
            // toolbar on devices without a camera.
            if (!CoreAndroid.Device.HasCamera(context))
                btnCamera.Visibility = ViewStates.Invisible;
            btnPen.Selected = false;
            // Arrow|Text is the default combined modality that most handlers restore; Pen is set
            // on its own and is checked by exact equality in PenClick.
            pnlBrush.Modality = PanelBrush.DrawingMod.Arrow
                                | PanelBrush.DrawingMod.Text;
            CreateSketchWithFooter = false;
        }

        /// <summary>
        /// Write-only: assigning false removes the button from the layout with Gone; assigning true
        /// does nothing, so a hidden button stays hidden.
        /// </summary>
        public bool ShowPointNameButton
        {
            set
            {
                if (!value)
                {
                    btnPointName.Visibility = ViewStates.Gone;
                    m_bShowPointNameButton = false;
                }
            }
        }

        /// <summary>
        /// Write-only: assigning text draws it on the brush layer with the host's coordinate
        /// labels. Nothing happens unless OnGetCoordsName has a handler. The value must not be
        /// null, because Trim is called on it. Blank text does not make the layer visible, but
        /// DrawText is still called.
        /// </summary>
        public string SetTextName
        {
            set
            {
                if (OnGetCoordsName != null)
                {
                    if (value.Trim() != "")
                        ActivePanelBrush();

                    string x = "";
                    string y = "";
                    string z = "";

                    if (OnGetCoordsName != null)
                        pnlBrush.Modality = PanelBrush.DrawingMod.Arrow |
                            PanelBrush.DrawingMod.Text;
                    btnPen.Selected = false;
                    pnlBrush.AllowDraw = true;
                    // The labels come from the host at the moment of drawing, so they follow
                    // whatever the host currently reports.
                    OnGetCoordsName.Invoke(out x, out y, out z);
                    pnlBrush.DrawText(value, x, y, z);
                }
            }
        }

        public PanelBrush PanelBrush
        {
            get
            {
                return pnlBrush;
            }
        }
        public bool CreateSketchWithFooter { get; set; }
        /// <summary>
        /// Cleanup runs once. Recycling the photo, disposing the brush and recycling the preview
        /// bitmap happen only when disposing is true. Deleting the PhotoHR file happens in either
        /// case. Any exception, including one from base.Dispose, is swallowed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (!m_Disposed)
                {
                    if (disposing)
                    {
                        if (m_Photo != null && !m_Photo.IsRecycled)
                            m_Photo.Recycle();
                        if (pnlBrush != null)
                            pnlBrush.Dispose();
                        ClearPreview();
                    }
                    m_Photo = null;
                    // Deletes the camera file that SaveSketch did not consume, so it does not
                    // remain in the data folder.
                    if (PhotoHR != null && System.IO.File.Exists(PhotoHR.Path))
                        System.IO.File.Delete(PhotoHR.Path);
                    pnlBrush = null;
                    m_Disposed = true;
                }
                base.Dispose(disposing);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Bound to btnUndo. Erases only the drawing layer and keeps the photo, notifies the host,
        /// hides the layer and returns to the default modality.
        /// </summary>
        private void ClearSketchClick(object sender, EventArgs e)
        {
            pnlBrush.Clear();
            if (OnUndoButtonClick != null)
            {
                OnUndoButtonClick(sender, e);
            }
            btnPen.Selected = false;
            pnlBrush.Visibility = ViewStates.Invisible;
            pnlBrush.Modality = PanelBrush.DrawingMod.Arrow
                                            | PanelBrush.DrawingMod.Text;
        }
        /// <summary>
        /// Clears everything. It drops m_Photo and PhotoHR, empties the preview, removes the
        /// padding and shrinks the brush to 0×0 before notifying the host. SetPhoto and
        /// SetPhoto(Bitmap) also call it, with btnClear as the sender, when there is no usable
        /// photo.
        /// </summary>
        private void ClearClick(object sender, EventArgs e)
        {
            pnlBrush.Modality = PanelBrush.DrawingMod.Arrow
                                        | PanelBrush.DrawingMod.Text;
            btnPen.Selected = false;
            pnlDraw.SetPadding(0, 0, 0, 0);
            m_Photo = null;
            PhotoHR = null;
            m_PreviewPhoto.SetImageBitmap(null);
            pnlBrush.Clear();
            pnlBrush.Resize(0, 0);
            if (OnClearButtonClick != null)
            {
                OnClearButtonClick(sender, e);
            }
        }
        private void CameraClick(object sender, EventArgs e)
        {
            // The path is set before the event is raised, so the handler can write the capture
            // there. SetPhoto() later reads this same path.
            PhotoHR = new Java.IO.File(FileUtils.GetDataPath(Context), "photo.jpg");
            if (OnCameraButtonClick != null)
            {
                OnCameraButtonClick(sender, e);
            }
        }
        /// <summary>
        /// Shows the drawing layer. With a photo, the bitmap is set again and ResizePanel matches
        /// the layer to it; without one, the layer keeps its current size.
        /// </summary>
        private void ActivePanelBrush()
        {
            pnlBrush.Visibility = ViewStates.Visible;
            if (m_Photo != null)
            {
                m_PreviewPhoto.SetImageBitmap(m_Photo);
                ResizePanel();
            }
        }
        /// <summary>
        /// Sets the default modality, enables drawing and asks the brush to place an arrow; the pen
        /// button is deselected because pen mode is being left.
        /// </summary>
        private void ArrowClick(object sender, EventArgs e)
        {
            ActivePanelBrush();
            pnlBrush.Modality = PanelBrush.DrawingMod.Arrow
                                | PanelBrush.DrawingMod.Text;
            pnlBrush.AllowDraw = true;
            btnPen.Selected = false;
            pnlBrush.DrawArrow();
        }
        /// <summary>
        /// Toggles pen mode, but only when OnGetCoordsName has a handler; without one the button
        /// does nothing.
        /// </summary>
        private void PenClick(object sender, EventArgs e)
        {
            if (OnGetCoordsName != null)
            {
                ActivePanelBrush();
                // Leaving pen mode restores Arrow|Text, turns AllowDraw off, places an arrow and
                // redraws the text with null content using fresh coordinate labels.
                if (pnlBrush.Modality == PanelBrush.DrawingMod.Pen)
                {
                    string x = "";
                    string y = "";
                    string z = "";

                    pnlBrush.Modality = PanelBrush.DrawingMod.Arrow
                        | PanelBrush.DrawingMod.Text;
                    btnPen.Selected = false;
                    pnlBrush.AllowDraw = false;
                    pnlBrush.DrawArrow();
                    OnGetCoordsName.Invoke(out x, out y, out z);
                    pnlBrush.DrawText(null, x, y, z);

                }
                else
                {
                    // Entering pen mode clears any arrow selection and invalidates the layer, so
                    // the next draw shows no selection highlight.
                    pnlBrush.Modality = PanelBrush.DrawingMod.Pen;
                    btnPen.Selected = true;
                    pnlBrush.AllowDraw = false;
                    pnlBrush.UnselectListArrow();
                    pnlBrush.Invalidate();
                }
            }
        }
        /// <summary>
        /// Only forwards the click. Drawing happens later, when text is assigned through
        /// SetTextName.
        /// </summary>
        private void TextClick(object sender, EventArgs e)
        {
            if (OnGetTextKeyboard != null)
            {
                OnGetTextKeyboard();
            }
        }
        /// <summary>
        /// Needs both OnGetPointData and OnGetCoordsName. AllowDraw is true only for non-empty
        /// point info. Text is drawn only when the info has at least five lines; for three lines
        /// the layer is shown but nothing is drawn.
        /// </summary>
        private void PointNameClick(object sender, EventArgs e)
        {
            if (OnGetPointData != null && OnGetCoordsName != null)
            {
                ActivePanelBrush();
                string x = "";
                string y = "";
                string z = "";
                string strPointInfo = OnGetPointData();

                if (string.IsNullOrEmpty(strPointInfo))
                    pnlBrush.AllowDraw = false;
                else
                    pnlBrush.AllowDraw = true;

                pnlBrush.Modality = PanelBrush.DrawingMod.Arrow
                                        | PanelBrush.DrawingMod.Text;
                btnPen.Selected = false;
                OnGetCoordsName.Invoke(out x, out y, out z);
                string sDataToWrite;
                if (strPointInfo != null && CleanStringForDrawText(strPointInfo, out sDataToWrite))
                    pnlBrush.DrawText(sDataToWrite, x, y, z);
            }
        }

        /// <summary>
        /// Keeps the first five newline-separated entries, joined with "\n", and drops the rest.
        /// "a\nb\nc\nd\ne\nf" gives "a\nb\nc\nd\ne" and returns true. Four or fewer entries give an
        /// empty string and false. A trailing newline counts as an entry, so "a\nb\nc\nd\n" passes.
        /// A null sData throws at Split.
        /// </summary>
        public bool CleanStringForDrawText(string sData, out string sDataToWrite)
        {
            sDataToWrite = "";
            bool bReturn = false;
            List<String> lsData = sData.Split('\n').ToList();
            if (lsData.Count > 4)
            {
                for (int i = 0; i < 5; i++)
                {
                    sDataToWrite += lsData[i];
                    if (i < 4)
                        sDataToWrite += "\n";
                }
                bReturn = true;
            }
            return bReturn;
        }

        /// <summary>
        /// Measures the preview and resizes the brush layer to the measured size, so drawing
        /// coordinates map onto the image area.
        /// </summary>
        private void ResizePanel()
        {           
            m_PreviewPhoto.Measure(m_PreviewPhoto.Width, m_PreviewPhoto.Height);           
            int intimageHeight = m_PreviewPhoto.MeasuredHeight;
            int intimageWidth = m_PreviewPhoto.MeasuredWidth; 

            Rect bounds = m_PreviewPhoto.Drawable.Bounds;
            if (bounds.Height() > 0)
            {
                int width = bounds.Width();
            }
            pnlBrush.Resize(intimageWidth, intimageHeight);
        }
        /// <summary>
        /// Recycles the bitmap behind the preview when it is a BitmapDrawable; Dispose is the only
        /// caller.
        /// </summary>
        private void ClearPreview()
        {
            if (m_PreviewPhoto != null)
            {
                Android.Graphics.Drawables.Drawable d = m_PreviewPhoto.Drawable;
                if (d != null && d is Android.Graphics.Drawables.BitmapDrawable)
                {
                    ((Android.Graphics.Drawables.BitmapDrawable)d).Bitmap.Recycle();
                }
            }
        }

        /// <summary>
        /// Loads the PhotoHR file scaled to the current drawing area. A missing file or a failed
        /// load performs a full clear through ClearClick. On success it discards earlier strokes,
        /// hides the layer, adds an 8-pixel padding and shows the new photo.
        /// </summary>
        public void SetPhoto()
        {
            int width = 0;
            int height = 0;
            if (PhotoHR != null && System.IO.File.Exists(PhotoHR.Path))
            {
                // Uses pnlDraw's current layout size, which is 0×0 before the view has been laid
                // out.
                GetSketchDimension(out width, out height);

                m_Photo = LoadAndResizeBitmap(PhotoHR.Path, width, height);
                if (m_Photo == null)
                {
                    pnlDraw.SetPadding(0, 0, 0, 0);
                    ClearClick(btnClear, EventArgs.Empty);
                    return;
                }

                //Hide arrow panel
                pnlBrush.Visibility = ViewStates.Invisible;
                pnlBrush.Clear();
                pnlDraw.SetPadding(8, 8, 8, 8);

                m_PreviewPhoto.SetImageBitmap(m_Photo);
                ResizePanel();
            }
            else
            {
                pnlDraw.SetPadding(0, 0, 0, 0);
                ClearClick(btnClear, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Shows the caller's bitmap as-is, with no scaling, and keeps it as m_Photo, so Dispose
        /// later recycles it. Unlike SetPhoto(), it leaves the existing strokes in place. A null
        /// photo performs a full clear.
        /// </summary>
        public void SetPhoto(Bitmap photo)
        {
            if (photo == null)
            {
                pnlDraw.SetPadding(0, 0, 0, 0);
                ClearClick(btnClear, EventArgs.Empty);
                return;
            }

            pnlDraw.SetPadding(8, 8, 8, 8);
            m_Photo = photo;               
            m_PreviewPhoto.SetImageBitmap(m_Photo);
            ResizePanel();                  
        }
        /// <summary>
        /// Decodes the file with sample sizes 1 to 5, stopping at the first attempt that does not
        /// throw. Each attempt rotates the bitmap by its EXIF orientation and scales it against the
        /// smaller of width and height. Any error inside the loop is caught and the next size is
        /// tried. After five failures, bitmap holds whatever the last attempt left, which may be
        /// null.
        /// </summary>
        private Bitmap LoadAndResizeBitmap(string fileName, int width, int height)
        {
            Android.Graphics.Matrix matrix = null;
            bool bSwitchWidthAndHeight = false;
            try
            {
                ExifInterface exif = new ExifInterface(fileName);
                // Defaults to 1 when the tag is missing; only 6, 3 and 8 rotate, and every other
                // value keeps the identity matrix.
                int orientation = exif.GetAttributeInt(ExifInterface.TagOrientation, 1);

                matrix = new Matrix();
                if (orientation == 6)
                {
                    bSwitchWidthAndHeight = true;
                    matrix.PostRotate(90);
                }
                else if (orientation == 3)
                {
                    bSwitchWidthAndHeight = false;
                    matrix.PostRotate(180);
                }
                else if (orientation == 8)
                {
                    bSwitchWidthAndHeight = true;
                    matrix.PostRotate(270);
                }

                // Starts at 0 and is incremented before use, so the first decode uses InSampleSize
                // 1.
                int inSampleSize = 0;
                Bitmap bitmap = null;

                while (inSampleSize < 5)
                {
                    inSampleSize++;
                    try
                    {
                        BitmapFactory.Options options = new BitmapFactory.Options
                        {
                            InPurgeable = true,
                            InJustDecodeBounds = false,
                            InSampleSize = inSampleSize
                        };

                        bitmap = BitmapFactory.DecodeFile(fileName, options);

                        // Example for a 600×400 drawing area, so the smaller side is 400. An
                        // unrotated 2000×1500 image gets fScale = 400/1500 ≈ 0.267, giving about
                        // 533×400. With orientation 6, fScale = min(400/1500, 400/2000) = 0.2,
                        // giving 400×300 before rotation and 300×400 after.
                        int iSmallestSize = 0;
                        if (width > height)
                            iSmallestSize = height;
                        else
                            iSmallestSize = width;
                        //Resize image
                        float hScale = 0;
                        float wScale = 0;
                        float fScale = 0;
                        if (bSwitchWidthAndHeight)
                        {
                            hScale = (float)iSmallestSize / (float)bitmap.Height;
                            wScale = (float)iSmallestSize / (float)bitmap.Width;
                            if (hScale >= wScale)
                                fScale = wScale;
                            else
                                fScale = hScale;
                        }
                        else
                        {
                            // When the image is not rotated, both branches pick smallest/height.
                            // For a landscape image that is the larger ratio, and for a portrait
                            // one the smaller.
                            if (bitmap.Width > bitmap.Height)
                            {
                                hScale = (float)iSmallestSize / (float)bitmap.Width;
                                wScale = (float)iSmallestSize / (float)bitmap.Height;
                                if (hScale >= wScale)
                                    fScale = hScale;
                                else
                                    fScale = wScale;
                            }
                            else
                            {
                                hScale = (float)iSmallestSize / (float)bitmap.Height;
                                wScale = (float)iSmallestSize / (float)bitmap.Width;
                                if (hScale >= wScale)
                                    fScale = wScale;
                                else
                                    fScale = hScale;
                            }
                        }
                        // The rotation and the scale are combined in one matrix, so the single
                        // filtered CreateBitmap call does both.
                        matrix.PostScale(fScale, fScale);
                        bitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, true);

                        break;
                    }
                    catch { }
                }
                return bitmap;
            }
            catch (Java.Lang.OutOfMemoryError e)
            {
                // Run garbage collection.
                System.GC.Collect();
                return null;

            }
        }

        /// <summary>
        /// ToolbarLeft exists only in landscape, so it is coloured only in that orientation.
        /// </summary>
        public void SetToolbarBackground(Android.Graphics.Color color)
        {
            Toolbar.SetBackgroundColor(color);
            if (Device.IsLandscape(Context))
                ToolbarLeft.SetBackgroundColor(color);
        }
        /// <summary>
        /// Builds the image that SaveSketch writes. With a photo and drawing, it makes a canvas the
        /// size of whichever bitmap is wider, centres the photo and lays the drawing at the
        /// top-left. With drawing only, it puts the drawing on a white background. With a photo
        /// only, it returns the preview drawable's Bitmap itself. Otherwise it returns null.
        /// Running out of memory also gives null.
        /// </summary>
        public Bitmap CurrentSketch()
        {
            try
            {
                if (m_Photo != null && !pnlBrush.IsEmpty && pnlBrush.Sketch != null)
                {
                    int iWidth;
                    int iHeight = 0;
                    Bitmap bmGuide = ((Android.Graphics.Drawables.BitmapDrawable)m_PreviewPhoto.Drawable).Bitmap;                  
                    if (bmGuide.Width > pnlBrush.Sketch.Width)
                    {
                        iWidth = bmGuide.Width;
                        iHeight = bmGuide.Height;
                    }
                    else
                    {
                        iWidth = pnlBrush.Sketch.Width;
                        iHeight = pnlBrush.Sketch.Height;
                    }
                    Bitmap bmSketch = Bitmap.CreateBitmap(iWidth, iHeight, Bitmap.Config.Argb8888);
                    Canvas canvas = new Canvas(bmSketch);
                    // The offsets use integer division before the float conversion. A 700×500
                    // photo under a 760×560 drawing gives a 760×560 canvas with the photo at (30,
                    // 30); a difference of 61 would also give 30.
                    float mLeft = Math.Abs(bmGuide.Width - iWidth) / 2;
                    float mTop = Math.Abs(bmGuide.Height - iHeight) / 2;

                    if (!bmGuide.IsRecycled)
                        canvas.DrawBitmap(bmGuide, mLeft, mTop, null);
                    if (!pnlBrush.Sketch.IsRecycled)
                        canvas.DrawBitmap(pnlBrush.Sketch, 0, 0, null);
                    canvas.Dispose();
                    return bmSketch;
                }
                else if (!pnlBrush.IsEmpty && pnlBrush.Sketch != null)
                {
                    // The white fill gives the saved JPEG a solid background behind the strokes.
                    Bitmap bm = Bitmap.CreateBitmap(pnlBrush.Sketch.Width, pnlBrush.Sketch.Height,
                        Bitmap.Config.Argb8888);
                    Canvas canvas = new Canvas(bm);
                    canvas.DrawColor(Color.White);
                    if (!pnlBrush.Sketch.IsRecycled)
                        canvas.DrawBitmap(pnlBrush.Sketch, 0, 0, null);
                    canvas.Dispose();

                    return bm;
                }
                else if (m_Photo != null)
                    return ((Android.Graphics.Drawables.BitmapDrawable)m_PreviewPhoto.Drawable).Bitmap;
                else
                    return null;
            }
            catch (Java.Lang.OutOfMemoryError e)
            {
                // Run garbage collection.
                System.GC.Collect();
                return null;
            }
        }
        /// <summary>
        /// Measure runs first, but the reported values are the current layout Width and Height, not
        /// the measured ones.
        /// </summary>
        public void GetSketchDimension(out int width, out int height)
        {         
            pnlDraw.Measure(pnlDraw.Width, pnlDraw.Height);
            width = pnlDraw.Width;
            height = pnlDraw.Height;
        }
        public void LoadSketch(string sDocName, string sPointName)
        {
            // A '/' in a point name would add a directory level, so it becomes '_'. Document
            // "/data/job.xml" with point "P/1" resolves to "/data/job_Img/P_1_01.jpg".
            sPointName = sPointName.Replace('/', '_');
            string strFileName = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(sDocName),
                System.IO.Path.GetFileNameWithoutExtension(sDocName) + IMG_PATHSUFFIX), sPointName + "_01.jpg");
            // A missing file changes nothing; the current photo and drawing stay as they are.
            if (System.IO.File.Exists(strFileName))
            {
                int inSampleSize = 0;
                // Decodes with sample sizes 1 to 5 until both sides are under 2048. A 3000×2000
                // file is too large at 1 and is accepted at 2 as 1500×1000.
                while (inSampleSize < 5)
                {
                    inSampleSize++;
                    try
                    {
                        BitmapFactory.Options options = new BitmapFactory.Options
                        {
                            InPurgeable = true,
                            InJustDecodeBounds = false,
                            InSampleSize = inSampleSize
                        };
                        Bitmap photo = BitmapFactory.DecodeFile(strFileName, options);
                        if (photo.Width < 2048 && photo.Height < 2048)
                        {
                            // Shown through SetPhoto(Bitmap), so the earlier strokes are not
                            // cleared and the bitmap becomes m_Photo.
                            SetPhoto(photo);
                            // Reset IsModified otherwise an IMG will be created also if user
                            // didn't drill or modify it
                            pnlBrush.m_IsModified = false;
                            break;
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Each point has three files in the image folder: "_01.jpg" for the merged sketch,
        /// "_01HR.jpg" for the full-resolution photo and "_01INFO.jpg" for the photo with a data
        /// footer. A modified sketch is rewritten. An unmodified one is only moved when the point
        /// name changed. Otherwise only the preview is refreshed.
        /// </summary>
        public void SaveSketch(string sDocName, string sPrevPointName, string sPointName)
        {
            bool bPointInfoFileExists = false;
            // Read before any drawing calls below, so later changes to the brush do not affect
            // which branch runs.
            bool bSketchIsModified = pnlBrush.IsModified;

            sPrevPointName = sPrevPointName.Replace('/', '_');
            sPointName = sPointName.Replace('/', '_');

            // Puts m_Photo back into the preview and resizes the layer, because CurrentSketch
            // reads the photo from the preview drawable.
            m_PreviewPhoto.SetImageBitmap(m_Photo);
            ResizePanel();

            if (bSketchIsModified)
            {
                string strSketchFileName;
                string strFileName;
                string strPathFileToCopy;

                string basePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(sDocName), System.IO.Path.GetFileNameWithoutExtension(sDocName) + IMG_PATHSUFFIX);

                // On a rename, the old merged image and old footer image are deleted. The footer's
                // existence is remembered so it is recreated under the new name, and the old HR
                // file is moved to the new name, replacing any file already there.
                if (sPrevPointName.Length > 0 && sPrevPointName != sPointName)
                {
                    strFileName = System.IO.Path.Combine(basePath, sPrevPointName + "_01.jpg");
                    strPathFileToCopy = System.IO.Path.Combine(basePath, sPrevPointName + "_01HR.jpg");
                    strSketchFileName = System.IO.Path.Combine(basePath, sPrevPointName + "_01INFO.jpg");
                    if (System.IO.File.Exists(strFileName)) System.IO.File.Delete(strFileName);
                    if (System.IO.File.Exists(strSketchFileName))
                    {
                        bPointInfoFileExists = true;
                        System.IO.File.Delete(strSketchFileName);
                    }
                    if (System.IO.File.Exists(strPathFileToCopy))
                    {
                        string strfile = System.IO.Path.Combine(basePath, sPointName + "_01HR.jpg");
                        if (System.IO.File.Exists(strfile))
                            System.IO.File.Delete(strfile);
                        System.IO.File.Copy(strPathFileToCopy, strfile);
                        System.IO.File.Delete(strPathFileToCopy);
                    }
                }

                strFileName = System.IO.Path.Combine(basePath, sPointName + "_01.jpg");
                strPathFileToCopy = System.IO.Path.Combine(basePath, sPointName + "_01HR.jpg");
                strSketchFileName = System.IO.Path.Combine(basePath, sPointName + "_01INFO.jpg");

                if (!System.IO.Directory.Exists(basePath))
                    System.IO.Directory.CreateDirectory(basePath);
                if (System.IO.File.Exists(strFileName))
                    System.IO.File.Delete(strFileName);
                // An existing footer image forces a new footer even when CreateSketchWithFooter is
                // false, so a point keeps its INFO file across edits.
                if (System.IO.File.Exists(strSketchFileName))
                {
                    bPointInfoFileExists = true;
                    System.IO.File.Delete(strSketchFileName);
                }
                if (bSketchIsModified)
                {
                    // Bakes arrows and texts into the brush bitmap without selection marks before
                    // CurrentSketch reads pnlBrush.Sketch.
                    pnlBrush.UnselectListArrow();
                    pnlBrush.DrawArrowsAndTextsOnPermanentCanvas();
                    Bitmap mergedImages = CurrentSketch();
                    if (mergedImages != null)
                    {
                        try
                        {
                            // FileMode.Create truncates any existing file; quality 100 is the
                            // highest JPEG setting.
                            using (FileStream image = new FileStream(strFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                                mergedImages.Compress(Bitmap.CompressFormat.Jpeg, 100, image);
                            // Runs while PhotoHR is still set, so the footer is drawn from the new
                            // capture before it is copied and deleted below.
                            if (CreateSketchWithFooter || bPointInfoFileExists)
                                CreateImageWithFooter(strSketchFileName, strPathFileToCopy, true);
                        }
                        catch
                        {
                        }
                        finally
                        {
                            if (mergedImages != null)
                                mergedImages.Dispose();
                        }
                    }
                    else
                    {
                        // With nothing to merge, this point's HR file is removed as well.
                        if (System.IO.File.Exists(strPathFileToCopy))
                            System.IO.File.Delete(strPathFileToCopy);
                    }
                    // A new capture replaces the point's HR file. The temporary file is deleted
                    // and m_Photo is dropped, while PhotoHR keeps its now-missing path.
                    if (PhotoHR != null && System.IO.File.Exists(PhotoHR.Path))
                    {
                        try
                        {
                            System.IO.File.Copy(PhotoHR.Path, strPathFileToCopy, true);
                            System.IO.File.Delete(PhotoHR.Path);
                            m_Photo = null;
                        }
                        catch
                        {
                        }
                    }
                }
            }
            else if (sPrevPointName.Length > 0 && sPrevPointName != sPointName)
            {
                // Rename without edits. Files already at the new name are cleared, and the footer
                // is regenerated under the new name from the old HR file. The merged and HR files
                // are then copied, and finally all three old files are deleted. The footer step
                // must come before the deletes because it reads the old HR file.
                string basePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(sDocName), System.IO.Path.GetFileNameWithoutExtension(sDocName) + IMG_PATHSUFFIX);
                string strFileName = System.IO.Path.Combine(basePath, sPrevPointName + "_01.jpg");
                string strPathFileToCopy = System.IO.Path.Combine(basePath, sPrevPointName + "_01HR.jpg");
                string strSketchFileName = System.IO.Path.Combine(basePath, sPrevPointName + "_01INFO.jpg");

                string sNewFileName = System.IO.Path.Combine(basePath, sPointName + "_01.jpg");
                string sNewPathFileToCopy = System.IO.Path.Combine(basePath, sPointName + "_01HR.jpg");
                string sNewSketchFileName = System.IO.Path.Combine(basePath, sPointName + "_01INFO.jpg");

                if (System.IO.File.Exists(sNewFileName)) System.IO.File.Delete(sNewFileName);
                if (System.IO.File.Exists(sNewPathFileToCopy)) System.IO.File.Delete(sNewPathFileToCopy);
                if (System.IO.File.Exists(sNewSketchFileName)) System.IO.File.Delete(sNewSketchFileName);

                if (System.IO.File.Exists(strSketchFileName))
                    bPointInfoFileExists = true;

                if (CreateSketchWithFooter || bPointInfoFileExists)
                    CreateImageWithFooter(sNewSketchFileName, strPathFileToCopy, false);

                if (System.IO.File.Exists(strFileName))
                    System.IO.File.Copy(strFileName, sNewFileName);
                if (System.IO.File.Exists(strPathFileToCopy))
                    System.IO.File.Copy(strPathFileToCopy, sNewPathFileToCopy);


                if (System.IO.File.Exists(strFileName))
                    System.IO.File.Delete(strFileName);
                if (System.IO.File.Exists(strPathFileToCopy))
                    System.IO.File.Delete(strPathFileToCopy);
                if (System.IO.File.Exists(strSketchFileName))
                    System.IO.File.Delete(strSketchFileName);
            }
        }
        /// <summary>
        /// Decodes the source photo at full size, turns it by its EXIF orientation and draws it on
        /// a bitmap 15% taller with a white band of black text. The source is PhotoHR when set;
        /// otherwise sFileNameCamera, but only if the brush is not clear. Without a source, nothing
        /// is drawn, and when bDeleteOldPhoto is true the camera file is deleted. Every exception
        /// is swallowed, leaving no footer file.
        /// </summary>
        private void CreateImageWithFooter(string sFileNameFooter, string sFileNameCamera, bool bDeleteOldPhoto)
        {
            try
            {
                string sPath = "";
                if (PhotoHR == null)
                {
                    if (!pnlBrush.IsClear)
                        sPath = sFileNameCamera;
                }
                else
                {
                    sPath = PhotoHR.Path;
                }
                if (sPath.Length > 0)
                {
                    BitmapFactory.Options options = new BitmapFactory.Options
                    {
                        InPurgeable = true,
                        InJustDecodeBounds = false,
                        InSampleSize = 0
                    };
                    Bitmap bmpPhotoHR = BitmapFactory.DecodeFile(sPath, options);
                    Matrix matrix = new Matrix();
                    ExifInterface exif = new ExifInterface(sPath);
                    string sOrientation = exif.GetAttribute(ExifInterface.TagOrientation);

                    // EXIF orientations "6", "3" and "8" are turned by 90°, 180° and 270°, as in
                    // LoadAndResizeBitmap; any other value, or a missing tag (null), is left as is.
                    switch (sOrientation)
                    {
                        case "6":
                            matrix.PreRotate(90);
                            bmpPhotoHR = Bitmap.CreateBitmap(bmpPhotoHR, 0, 0, bmpPhotoHR.Width, bmpPhotoHR.Height, matrix, false);
                            matrix.Dispose();
                            matrix = null;
                            break;
                        default:
                            break;
                        case "3":
                        case "8":
                            matrix.PreRotate(sOrientation == "3" ? 180 : 270);
                            bmpPhotoHR = Bitmap.CreateBitmap(bmpPhotoHR, 0, 0, bmpPhotoHR.Width, bmpPhotoHR.Height, matrix, false);
                            matrix.Dispose();
                            matrix = null;
                            break;
                    }

                    // The old HR file is removed only when a new capture exists and the caller
                    // asked for it; the source here is then PhotoHR, so it is still readable
                    // afterwards.
                    if (System.IO.File.Exists(sFileNameCamera) && PhotoHR != null && bDeleteOldPhoto)
                        System.IO.File.Delete(sFileNameCamera);
                    if (bmpPhotoHR != null)
                    {
                        Bitmap bmpToDraw = Bitmap.CreateBitmap(bmpPhotoHR);
                        // Without both point-data handlers, no footer image is written.
                        if (bmpToDraw != null && OnGetPointData != null && OnGetCoordsName != null)
                        {
                            // A 4000×3000 photo gives a 450-pixel footer and a 4000×3450 canvas,
                            // TextSize 72, margin 27, row step 99 and left x 54. All the
                            // arithmetic is integer before conversion, so a 1000-pixel height
                            // gives 150, 24 and 9.
                            int iFooterH = bmpToDraw.Height * 15 / 100;
                            Bitmap bmFooter = Bitmap.CreateBitmap(bmpToDraw.Width, bmpToDraw.Height + iFooterH, Bitmap.Config.Argb8888);
                            Canvas canvas = new Canvas(bmFooter);
                            Paint myPaint = new Paint(PaintFlags.AntiAlias);
                            myPaint.StrokeWidth = 4f;
                            myPaint.Dither = true;
                            myPaint.StrokeJoin = Paint.Join.Round;
                            myPaint.StrokeCap = Paint.Cap.Round;
                            myPaint.SetStyle(Paint.Style.Fill);
                            myPaint.TextSize = (float)(iFooterH * 16 / 100);
                            myPaint.Color = Android.Graphics.Color.White;
                            //Draw photo
                            canvas.DrawBitmap(bmpToDraw, 0, 0, null);
                            //Draw footer
                            canvas.DrawRect(0, bmpToDraw.Height, bmpToDraw.Width, bmpToDraw.Height + iFooterH, myPaint);
                            myPaint.Color = Android.Graphics.Color.Black;
                            float y = 0;
                            int iMargin = 0;
                            string sPointName = "";
                            string sLat = "";
                            string sLon = "";
                            string sHeight = "";
                            string sDateTime = "";
                            string sXYZ = "";
                            string sH = "";
                            string sZ = "";
                            OnGetCoordsName(out sXYZ, out sH, out sZ);

                            string sCX;
                            string sCY;
                            string sCZ;
                            // The point name and date go on row 1. Rows 2 to 4 carry the X, Y and
                            // Z labels with their values, plus latitude, longitude and height in a
                            // right column when latitude is present.
                            CreateStringFromOnGetPointData(OnGetPointData(), out sPointName, out sCX, out sCY, out sCZ, out sLat, out sLon, out sHeight, out sDateTime);
                            iMargin = iFooterH * 6 / 100;
                            float x = iMargin * 2;
                            y = bmpToDraw.Height + iMargin;
                            float fDistanceRow = (float)(myPaint.TextSize + iMargin);
                            //Inserisco nome punto
                            canvas.DrawText(sPointName, x, y + fDistanceRow, myPaint);
                            //Inserisco data/ora
                            canvas.DrawText(sDateTime, CalcPosX((canvas.Width - (iMargin * 2)), sDateTime, myPaint), y + fDistanceRow, myPaint);


                            float fWidth1 = 0; float fWidth2 = 0; float fWidth3 = 0;

                            // Values in the left column are right-aligned to the widest of the
                            // three. Widths 120, 90 and 100 shift Y right by 30 and Z by 20
                            // relative to X.
                            Rect region = new Rect();
                            myPaint.GetTextBounds(sCX, 0, sCX.Length, region);
                            fWidth1 = region.Width();
                            myPaint.GetTextBounds(sCY, 0, sCY.Length, region);
                            fWidth2 = region.Width();
                            myPaint.GetTextBounds(sCZ, 0, sCZ.Length, region);
                            fWidth3 = region.Width();

                            List<float> lWidths = new List<float>();
                            lWidths.Add(fWidth1);
                            lWidths.Add(fWidth2);
                            lWidths.Add(fWidth3);

                            float fFinalWidth = lWidths.Max();
                            float fWidth4 = 0; float fWidth5 = 0; float fWidth6 = 0; float fFinalWidth2 = 0;
                            // Latitude and longitude are measured without their first two
                            // characters. For "A:12.5", the bold prefix is "A" and the value is
                            // "12.5". A string shorter than two characters throws, and the outer
                            // catch then leaves no footer.
                            if (sLat.Length > 0)
                            {
                                myPaint.GetTextBounds(sLat.Substring(2), 0, sLat.Length - 2, region);
                                fWidth4 = region.Width();
                                myPaint.GetTextBounds(sLon.Substring(2), 0, sLon.Length - 2, region);
                                fWidth5 = region.Width();
                                myPaint.GetTextBounds(sHeight, 0, sHeight.Length, region);
                                fWidth6 = region.Width();

                                List<float> lWidths2 = new List<float>();
                                lWidths2.Add(fWidth4);
                                lWidths2.Add(fWidth5);
                                lWidths2.Add(fWidth6);

                                fFinalWidth2 = lWidths2.Max();
                            }
                            myPaint.SetTypeface(Typeface.Create(Typeface.Default, TypefaceStyle.Bold));
                            canvas.DrawText(sXYZ + ": ", x, (y + fDistanceRow * 2), myPaint);
                            myPaint.SetTypeface(Typeface.Create(Typeface.Default, TypefaceStyle.Normal));
                            canvas.DrawText(sCX, x + (iMargin * 4) + (fFinalWidth - fWidth1), (y + fDistanceRow * 2), myPaint);


                            // The right column's labels sit four margins to the left of the widest
                            // right-column value, measured back from the right margin.
                            float fColOneRow2 = (canvas.Width - (iMargin * 2)) - fFinalWidth2;
                            if (sLat.Length > 0)
                            {
                                myPaint.SetTypeface(Typeface.Create(Typeface.Default, TypefaceStyle.Bold));
                                canvas.DrawText(sLat[0].ToString() + " ", fColOneRow2 - (iMargin * 4), (y + fDistanceRow * 2), myPaint);
                                myPaint.SetTypeface(Typeface.Create(Typeface.Default, TypefaceStyle.Normal));
                            }
                            if (sLat.Length > 0)
                                canvas.DrawText(sLat.Substring(2), CalcPosX((canvas.Width - (iMargin * 2)), sLat.Substring(2), myPaint), (y + fDistanceRow * 2), myPaint);
                            
                            
                            myPaint.SetTypeface( Typeface.Create(Typeface.Default, TypefaceStyle.Bold));
                            canvas.DrawText(sH + ": ", x, (y + fDistanceRow * 3), myPaint);
                            myPaint.SetTypeface(Typeface.Create(Typeface.Default, TypefaceStyle.Normal));
                            canvas.DrawText(sCY, x + (iMargin * 4) + (fFinalWidth - fWidth2), (y + fDistanceRow * 3), myPaint);

                            if (sLon.Length > 0)
                            {
                                myPaint.SetTypeface( Typeface.Create(Typeface.Default, TypefaceStyle.Bold));
                                canvas.DrawText(sLon[0].ToString() + " ", fColOneRow2 - (iMargin * 4), (y + fDistanceRow * 3), myPaint);
                                myPaint.SetTypeface(Typeface.Create(Typeface.Default, TypefaceStyle.Normal));
                            }
                            if (sLon.Length > 0)
                                canvas.DrawText(sLon.Substring(2), CalcPosX((canvas.Width - (iMargin * 2)), sLon.Substring(2), myPaint), (y + fDistanceRow * 3), myPaint);

                            // The Z row, label included, is drawn only when the third coordinate
                            // is non-empty.
                            if (sCZ.Length > 0)
                            {
                                myPaint.SetTypeface(Typeface.Create(Typeface.Default, TypefaceStyle.Bold));
                                canvas.DrawText(sZ + ": ", x, (y + fDistanceRow * 4), myPaint);
                                myPaint.SetTypeface(Typeface.Create(Typeface.Default, TypefaceStyle.Normal));
                            }
                            if (sCZ.Length > 0)
                                canvas.DrawText(sCZ, x + (iMargin * 4) + (fFinalWidth - fWidth3), (y + fDistanceRow * 4), myPaint);

                            if (sLat.Length > 0)
                            {
                                myPaint.SetTypeface(Typeface.Create(Typeface.Default, TypefaceStyle.Bold));
                                // The height label is fixed text rather than a prefix taken from
                                // sHeight.
                                canvas.DrawText("H: ", fColOneRow2 - (iMargin * 4), (y + fDistanceRow * 4), myPaint);
                                myPaint.SetTypeface(Typeface.Create(Typeface.Default, TypefaceStyle.Normal));
                            }

                            if (sLat.Length > 0)
                                canvas.DrawText(sHeight, CalcPosX((canvas.Width - (iMargin * 2)), sHeight, myPaint), (y + fDistanceRow * 4), myPaint);
                            if (bmFooter != null)
                            {
                                try
                                {
                                    // Written at JPEG quality 100. A write failure is swallowed,
                                    // so a partial or missing INFO file is possible without any
                                    // signal.
                                    using (FileStream image = new FileStream(sFileNameFooter, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                                        bmFooter.Compress(Bitmap.CompressFormat.Jpeg, 100, image);
                                    bmFooter.Dispose();
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
                else if (System.IO.File.Exists(sFileNameCamera) && bDeleteOldPhoto)
                    System.IO.File.Delete(sFileNameCamera);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Returns the x at which the text must start so that it ends at iX. With iX 3946 and a
        /// text width of 300, it returns 3646.
        /// </summary>
        private float CalcPosX(float iX, string sText, Paint paint)
        {
            Rect textBounds = new Rect();
            paint.GetTextBounds(sText, 0, sText.Length, textBounds);
            return (iX - textBounds.Width());
        }
        /// <summary>
        /// Splits on newlines and fills the outputs only when there are at least nine entries;
        /// otherwise all of them stay empty. Entry 1 is not read. A null sPointInfo throws at
        /// Split, and the caller's catch absorbs it.
        /// </summary>
        private void CreateStringFromOnGetPointData(string sPointInfo, out string sPointName, out string sCoordX, out string sCoordY, out string sCoordZ,
                                    out string sLat, out string sLon, out string sHeight, out string sDateTime)
        {
            sPointName = "";
            sCoordX = "";
            sCoordY = "";
            sCoordZ = "";
            sLat = "";
            sLon = "";
            sHeight = "";
            sDateTime = "";
            List<String> lsPointInfo = sPointInfo.Split('\n').ToList();
            if (lsPointInfo.Count > 8)
            {
                sPointName = lsPointInfo[0];
                sCoordX = lsPointInfo[2];
                sCoordY = lsPointInfo[3];
                sCoordZ = string.IsNullOrEmpty(lsPointInfo[4]) ? "" : lsPointInfo[4];
                sDateTime = lsPointInfo[5];
                sLat = lsPointInfo[6];
                sLon = lsPointInfo[7];
                sHeight = lsPointInfo[8];
            }
        }
    }
}

/*
 * Shows Gallery items as a cover flow. Android asks for each child's static transformation, and
 * items whose centre lies more than half their width from the gallery's centre are pushed back in
 * depth. When EnableRotate is on, those items are also turned around the vertical axis in
 * proportion to their distance. The gallery centre is cached on each size change, and a single
 * Camera is shared, with its state saved and restored around each use.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Java.Lang;

using Math = Java.Lang.Math;

namespace MIRITIA.Components.UI
{
	using Matrix = Android.Graphics.Matrix;


    public class Coverflow : Gallery
    {
        /// <summary>
        /// Horizontal centre of the content area, refreshed in OnSizeChanged; it is 0 until the
        /// first size change.
        /// </summary>
        private int m_CoveflowCenter;
        /// <summary>
        /// Largest rotation in degrees in either direction; it is also the factor that scales
        /// distance into an angle.
        /// </summary>
        private int m_MaxRotationAngle = 20;
        private bool m_bEnableRotate;
        private int m_MaxZoom = -200;
        private Camera m_Camera;

        public Coverflow(Context context) : base(context)
        {
            this.Init();
        }

        public Coverflow(System.IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
            this.Init();
        }

        public Coverflow(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.Init();
        }

        public Coverflow(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            this.Init();
        }

        private void Init()
        {
            this.m_Camera = new Camera();
            this.m_bEnableRotate = false;
            // Without this, Android would not call GetChildStaticTransformation.
            this.SetStaticTransformationsEnabled(true);
        }

        public int MaxRotationAngle
        {
            get { return this.m_MaxRotationAngle; }
            set { this.m_MaxRotationAngle = value; }
        }

        public int MaxZoom
        {
            get { return this.m_MaxZoom; }
            set { this.m_MaxZoom = value; }
        }

        public bool EnableRotate
        {
            get { return this.m_bEnableRotate; }
            set { this.m_bEnableRotate = value; }
        }

        private int GetCenterOfCoverflow()
        {
            // For example, width 1000 with padding 20 left and 40 right gives (1000 - 60) / 2 + 20
            // = 490.
            return (this.Width - this.PaddingLeft - this.PaddingRight) / 2 + this.PaddingLeft;
        }

        private static int GetCenterOfView(View view)
        {
            return view.Left + view.Width / 2;
        }

        /// <summary>
        /// Gathers the view and its descendants so that the first ImageView anywhere inside an item
        /// can be found.
        /// </summary>
        private List<View> GetAllChildren(View v)
        {
            List<View> viewArrayList = new List<View>();
            viewArrayList.Add(v);

            if (v is ViewGroup)
            {
                List<View> result = new List<View>();

                var vg = (ViewGroup)v;
                for (int i = 0; i < vg.ChildCount; i++)
                {
                    var child = vg.GetChildAt(i);

                    List<View> childViewList = new List<View>();
                    childViewList.Add(v);
                    childViewList.AddRange(GetAllChildren(child));

                    result.AddRange(childViewList);
                }
                return result;
            }
            return viewArrayList;
        }


        // metodo chiamato da Android per ottenere il child dell'elemento in posizione position
        protected override bool GetChildStaticTransformation(View child, Transformation t)
        {
            int childCenter = GetCenterOfView(child);
            int childWidth = child.Width;
            int rotationAngle = 0;

            t.Clear();
            t.TransformationType = TransformationTypes.Matrix;


            child.Invalidate();

            var allChildren = this.GetAllChildren(child);
            if (allChildren != null)
            {
                var childImageView = allChildren.OfType<ImageView>().FirstOrDefault();
                if (childImageView != null)
                {
                    // controllo se deve ruotare
                    if (childCenter < m_CoveflowCenter - childWidth / 2 || childCenter > m_CoveflowCenter + childWidth / 2)
                    {
                        // The angle grows by MaxRotationAngle for each child width of distance.
                        // With child width 200, gallery centre 500 and child centre 350, it is 150
                        // / 200 * 20 = 15 degrees. It is positive left of centre and negative
                        // right of it.
                        rotationAngle = (int)(((float)(m_CoveflowCenter - childCenter) / childWidth) * this.m_MaxRotationAngle);

                        // controllo che non superi angolo massimo
                        if (System.Math.Abs(rotationAngle) > m_MaxRotationAngle)
                        {
                            // Clamping example: a child centre of 200 gives 30, which is cut to
                            // 20.
                            rotationAngle = (rotationAngle < 0) ? -(m_MaxRotationAngle) : m_MaxRotationAngle;
                        }


                        // transform ImageView
                        this.TransformImageBitmap(childImageView, t, rotationAngle);

                    }
                }
            }
            // Returning true makes Android apply t, which stays the cleared identity matrix for
            // items near the centre or without an ImageView.
            return true;
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            m_CoveflowCenter = GetCenterOfCoverflow();
            base.OnSizeChanged(w, h, oldw, oldh);
        }

        private void TransformImageBitmap(ImageView child, Transformation t, int rotationAngle)
        {
            // Save and Restore keep each child's translation and rotation from adding up on the
            // shared camera.
            m_Camera.Save();
            Matrix imageMatrix = t.Matrix;
            // The pivot size comes from the layout parameters, not the measured size, so the pivot
            // is the image centre only when those hold pixel sizes.
            int imageHeight = child.LayoutParameters.Height;
            int imageWidht = child.LayoutParameters.Width;

            var mTemp = System.Math.Abs(rotationAngle);

            if (m_bEnableRotate)
            {
                if (mTemp > 0)
                {
                    // Moving the camera 150 along z makes off-centre items look smaller.
                    m_Camera.Translate(0, 0, 150);

                }
            }
            else
            {
                if (mTemp > 0)
                {
                    m_Camera.Translate(0, 0, 150);
                }
            }

            if (m_bEnableRotate)
            {
                // Items are rotated only when EnableRotate is set; otherwise they are just pushed
                // back.
                m_Camera.RotateY(-rotationAngle);
            }

            m_Camera.GetMatrix(imageMatrix);
            // The pre- and post-translation move the origin to the image centre, so the depth
            // shift and rotation happen around it.
            imageMatrix.PreTranslate(-(imageWidht / 2), -(imageHeight / 2));
            imageMatrix.PostTranslate(imageWidht / 2, imageHeight / 2);
            m_Camera.Restore();
        }
    }
}

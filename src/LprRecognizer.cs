/*
 * Wraps a native licence plate recognizer held through an unmanaged pointer, forwarding settings
 * (night mode, special plate types, image format, character priority) to Norrovia.Lpr.Global
 * functions. The recognition overloads narrow to the one taking a bitmap, search region and plate
 * limit. Whole-image calls use a region covering the full bitmap, and single-result calls ask for
 * one plate.
 */
using System;
using System.Runtime.InteropServices;
using Norrovia.Lpr;
using System.Drawing;
namespace LprWrapperSharp
{
    public partial class LprRecognizer : IDisposable
    {

        /// <summary>
        /// Native recognizer passed to every Global call here; owned by this instance and released
        /// by sealed_dispose.
        /// </summary>
        private unsafe global::Norrovia.Lpr.CLprRecognizer* m_pRecognizer;
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Only the explicit path (disposing true, as from Dispose()) frees the native
            // recognizer; with false nothing is released here.
            if (disposing)
            {
                sealed_dispose();

            }
        }

        private unsafe void sealed_dispose()
        {
            // Checking for null and clearing the pointer afterwards make a second dispose a no-op
            // instead of a second delete.
            if (this.m_pRecognizer != null)
            {
                global::Norrovia.Lpr.Global.delete(this.m_pRecognizer, 1);
                this.m_pRecognizer = null;
            }
        }

        public unsafe bool NightMode
        {
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                // Write-only: the value goes straight to the native recognizer and cannot be read
                // back here.
                global::Norrovia.Lpr.Global.SetNightMode(m_pRecognizer, value);
            }
        }

        unsafe public void SetSpecialPlateType(PlateTypes types, [MarshalAs(UnmanagedType.U1)] bool enable)
        {
            global::Norrovia.Lpr.Global.SetSpecialPlateType(m_pRecognizer, (uint)types, enable);
        }
        unsafe public void SetImageFormat(ImageFormat imageFormat, [MarshalAs(UnmanagedType.U1)] bool verticalFlipped, [MarshalAs(UnmanagedType.U1)] bool hasPadding)
        {
            // Starts at the native enum's zero value, so any managed format not matched below is
            // sent as zero.
            global::Norrovia.Lpr.ImageFormat format = 0;
            switch (imageFormat)
            {
                case ImageFormat.BGR:
                    format = global::Norrovia.Lpr.ImageFormat.BGR;
                    break;
                case ImageFormat.RGB:
                    format = global::Norrovia.Lpr.ImageFormat.RGB;
                    break;
                case ImageFormat.YUV422:
                    format = global::Norrovia.Lpr.ImageFormat.YUV422;
                    break;
                case ImageFormat.YUV420COMPASS:
                    format = global::Norrovia.Lpr.ImageFormat.YUV420COMPASS;
                    break;
                default:
                    break;
            }
            global::Norrovia.Lpr.Global.SetImageFormat(m_pRecognizer, format, verticalFlipped, hasPadding);
        }

        /// <param name="maxPlatesNum">The maximum output number of License Plates in bbox output</param>
        public RecognizeResult[] RecogImage(Bitmap bitmap, int maxPlatesNum)
        {
            // For a 640x480 bitmap this gives (0,0,640,480), so the whole frame is searched.
            Rectangle searchRegion = new Rectangle();

            searchRegion.X = 0;
            searchRegion.Y = 0;
            searchRegion.Width = bitmap.Width;
            searchRegion.Height = bitmap.Height;
            return RecogImage(bitmap, searchRegion, maxPlatesNum);


        }

        public RecognizeResult RecogImage(Bitmap bitmap, Rectangle searchRegion)
        {

            RecognizeResult[] res = null;
            // Asks for one plate; an empty array yields a default RecognizeResult rather than
            // null.
            res = RecogImage(bitmap, searchRegion, 1);
            RecognizeResult result;
            if (res.Length > 0)
            {
                result = res[0];
            }
            else
            {
                result = new RecognizeResult();
            }
            return result;

        }

        public RecognizeResult RecogImage(Bitmap bitmap)
        {
            Rectangle searchRegion = new Rectangle();

            searchRegion.X = 0;
            searchRegion.Y = 0;
            searchRegion.Width = bitmap.Width;
            searchRegion.Height = bitmap.Height;
            return RecogImage(bitmap, searchRegion);

        }

        unsafe public void SetCharacterPriority(String Characters)
        {

            // Copies the string into unmanaged memory as ANSI bytes; the native call receives that
            // buffer as a signed char pointer.
            IntPtr ptr = Marshal.StringToHGlobalAnsi(Characters);

            global::Norrovia.Lpr.Global.SetCharacterPriority(m_pRecognizer, ((sbyte*)ptr.ToPointer()));
            
        }
        private void CheckResult(Int32 status)
        {
            // A nonzero native status becomes a generic Exception; zero means success.
            if (status != 0)
            {
                throw new Exception("function call failed");
            }
        }


        #region IDisposable Members
        /// <summary>
        /// Implement IDisposable
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        #endregion
    }

}

/*
 * Extends the window frame's glass into the client area by the given thickness when desktop
 * composition is on, and otherwise gives the window the system window brush. The thickness is in
 * device-independent units and is scaled to pixels with the window's DPI before it is passed to
 * DWM.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Windows.Media;

namespace Symelor.Est.Program
{
    /// <summary>
    /// Field order matches the native MARGINS layout that DwmExtendFrameIntoClientArea reads: left,
    /// right, top, bottom.
    /// </summary>
    struct MARGINS
    {
        public int cxLeftWidth;      // width of left border that retains its size
        public int cxRightWidth;     // width of right border that retains its size
        public int cyTopHeight;      // height of top border that retains its size
        public int cyBottomHeight;   // height of bottom border that retains its size
    }

    public class GlassHelper
    {
        [DllImport("dwmapi.dll", EntryPoint = "DwmExtendFrameIntoClientArea")]
        static extern int DwmExtendFrameIntoClientArea(IntPtr hWnd, ref MARGINS pMarInset);

        [DllImport("dwmapi.dll", EntryPoint = "DwmIsCompositionEnabled")]
        static extern int DwmIsCompositionEnabled(ref int enabled);


        public static void ExtendGlass(Window window, Thickness thickness)
        {
            // If dwmapi.dll cannot be loaded, the exception is swallowed and the window background
            // is left unchanged.
            try
            {
                int compositionEnabled = 0;
                // The return value is ignored. If the call fails, compositionEnabled stays 0 and the
                // plain background is used.
                DwmIsCompositionEnabled(ref compositionEnabled);
                
                // DWM exists from Windows major version 6 onward; on older versions, or with
                // composition off, the plain background is used.
                if(System.Environment.OSVersion.Version.Major > 5 && compositionEnabled > 0)
                {
                    WindowInteropHelper helper = new WindowInteropHelper(window);
                    HwndSource source = HwndSource.FromHwnd(helper.Handle);

                    // Both the HWND composition background and the WPF window background must be
                    // transparent, or the glass is painted over.
                    source.CompositionTarget.BackgroundColor = System.Windows.Media.Colors.Transparent; 

                    System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(source.Handle);
                    // 96 DPI is the 100% scale; at 144 DPI the scale is 1.5, so a left thickness
                    // of 10 becomes 15 pixels, truncated by the int cast.
                    float scaleX = (graphics.DpiX / 96);
                    float scaleY = (graphics.DpiY / 96);        
                    graphics.Dispose();
                    
                    MARGINS margins = new MARGINS() 
                    { 
                        cxLeftWidth = (int)(thickness.Left * scaleX), 
                        cxRightWidth = (int)(thickness.Right * scaleX), 
                        cyBottomHeight = (int)(thickness.Bottom * scaleY), 
                        cyTopHeight = (int)(thickness.Top * scaleY)
                    };

                    window.Background = System.Windows.Media.Brushes.Transparent;

                    DwmExtendFrameIntoClientArea(source.Handle, ref margins);

                }
                else
                {
                    window.Background = System.Windows.SystemColors.WindowBrush;
                }
            }
            catch (DllNotFoundException) 
            { }

            
        }
    }
}

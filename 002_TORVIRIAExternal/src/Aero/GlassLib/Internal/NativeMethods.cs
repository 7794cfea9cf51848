namespace TORVIRIA.External.Aero.GlassLib.Internal {

    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using TORVIRIA.External.Aero.GlassLib;

    /// <summary>
    ///   Represents native methods that call into unmanaged code.
    /// </summary>
    internal class NativeMethods {

        /// <summary>
        /// An HRESULT is a failure only when it is negative. Positive success codes other than zero
        /// also pass the check in SUCCEEDED.
        /// </summary>
        public const int S_OK = 0;

        public const string DwmApi = "DwmApi";
        public const string UxTheme = "UxTheme";
        public const string User32 = "User32";
        public const string Gdi32 = "Gdi32";

        public const int WM_THEMECHANGED = 0x031A;
        public const int WM_DWMCOMPOSITIONCHANGED = 0x031E;
        public const int WM_DWMNCRENDERINGCHANGED = 0x031F;
        public const int WM_DWMCOLORIZATIONCOLORCHANGED = 0x0320;
        public const int WM_DWMWINDOWMAXIMIZEDCHANGE = 0x0321;

        public const int WM_NCHITTEST = 0x0084;

        public const int WP_FRAMEBOTTOM = 9;

        /// <summary>
        /// Hit-test results are returned as the message result, which is pointer-sized, so they are
        /// declared as IntPtr.
        /// </summary>
        public static readonly IntPtr HTTRANSPARENT = new IntPtr(-1);
        public static readonly IntPtr HTCLIENT = new IntPtr(1);
        public static readonly IntPtr HTCAPTION = new IntPtr(2);

        public static readonly IntPtr FALSE = new IntPtr(0);
        public static readonly IntPtr TRUE = new IntPtr(1);

        public const int FS_ACTIVE = 1;
        public const int FS_INACTIVE = 2;
        public const int KEYEVENTF_EXTENDEDKEY = 1;
        public const int KEYEVENTF_KEYUP = 2;

        // Corresponds to HRESULT __stdcall DwmIsCompositionEnabled(BOOL *pfEnabled);
        [DllImport(NativeMethods.DwmApi, EntryPoint = "DwmIsCompositionEnabled")]
        public static extern int DwmIsCompositionEnabled(
            [MarshalAs(UnmanagedType.Bool)] out bool pfEnabled);

        // Corresponds to HRESULT __stdcall DwmEnableComposition(UINT uCompositionAction);
        [DllImport(NativeMethods.DwmApi, EntryPoint = "DwmEnableComposition")]
        public static extern int DwmEnableComposition(
            [MarshalAs(UnmanagedType.Bool)] bool fEnable);

        /// <summary>
        ///   Gets the current DWM colorization parameters.
        /// </summary>
        /// <param name="pcrColorization">
        ///   The current DWM colorization color, as a 0xAARRGGBB value. If the desktop composition engine 
        ///   is not in use, then GetColorizationColor will fail and return DWM_E_COMPOSITIONDISABLED.
        /// </param>
        /// <param name="pfOpaqueBlend">
        ///   TRUE if the desktop composition engine is not using a glass finish, and instead is using an 
        ///   opaque arcylic blend; otherwise, FALSE.
        /// </param>
        /// <returns>
        ///   If the function succeeds, it returns S_OK. Otherwise, it returns an HRESULT error code.
        /// </returns>
        // Corresponds to HRESULT __stdcall DwmGetColorizationColor(__out DWORD *pcrColorization,
        //    __out BOOL *pfOpaqueBlend);
        [DllImport(NativeMethods.DwmApi, EntryPoint = "DwmGetColorizationColor")]
        public static extern int DwmGetColorizationColor(
            out uint pcrColorization,
            [MarshalAs(UnmanagedType.Bool)] out bool pfOpaqueBlend);

        /// <summary>
        ///   Sets the DWM colorization color and whether the DWM uses an opaque fill to colorize the glass.
        /// </summary>
        /// <param name="pcrColorization">
        ///   The desired colorization, as a 0xAARRGGBB value.
        /// </param>
        /// <param name="fOpaqueBlend">
        ///   Enables a translucent color as is normal for Microsoft Windows Vista, 
        ///   or disables translucency for a brighter color. False to enable translucency, 
        ///   and true to disable it.
        /// </param>
        /// <param name="fUnknown">
        ///   This parameter is not currently used and should be set to true.
        /// </param>
        /// <returns>
        ///   If this function succeeds, it returns S_OK. Otherwise, it returns an HRESULT error code. 
        ///   Some error codes usually returned by DWM functions may be returned. 
        ///   Review the return values for those functions.
        /// </returns>
        /// <remarks>
        ///   This undocumented method changes the colorization color that is applied by the DWM. This API 
        ///   might change erratically in future releases of Windows and is not guaranteed to work. 
        ///   In most cases this function should not be used.
        /// </remarks>
        // Corresponds to HRESULT __stdcall DwmpSetColorizationColor(DWORD pcrColorization, BOOL fOpaqueBlend,
        //   BOOL fUnknown);
        [DllImport(NativeMethods.DwmApi, EntryPoint = "#104")]
        public static extern int DwmpSetColorizationColor(
            uint pcrColorization,
            [MarshalAs(UnmanagedType.Bool)] bool fOpaqueBlend,
            [MarshalAs(UnmanagedType.Bool)] bool fUnknown);

        /// <summary>
        ///   Toggles flip 3D mode on and off.
        /// </summary>
        /// <param name="fStart">
        ///   True to enable flip 3D mode; False to disable flip 3D mode.
        /// </param>
        // Corresponds to void __stdcall DwmpStartOrStopFlip3D(BOOL fStart);
        [DllImport(NativeMethods.DwmApi, EntryPoint = "#105")]
        public static extern void DwmpStartOrStopFlip3D(
            [MarshalAs(UnmanagedType.Bool)] bool fStart);

        /// <summary>
        ///   Determines whether a process is capable of using Desktop Window Manager (DWM) APIs as well as capable 
        ///   of requesting to use them.
        /// </summary>
        /// <param name="fCapable1">
        ///   True if the process is composition capable; False if the process is not composition capable.
        /// </param>
        /// <param name="fCapable2">
        ///   True if the process is composition capable; False if the process is not composition capable.
        /// </param>
        /// <returns>
        ///   An HRESULT.
        /// </returns>
        // Corresponds to HRESULT __stdcall DwmpIsCompositionCapable(out BOOL pfCapable, out BOOL pfCapable2);
        [DllImport(NativeMethods.DwmApi, EntryPoint = "#106")]
        public static extern int DwmpIsCompositionCapable(
            [MarshalAs(UnmanagedType.Bool)] ref bool fCapable1,
            [MarshalAs(UnmanagedType.Bool)] ref bool fCapable2);

        // Corresponds to HRESULT __stdcall DwmpRestartComposition(void);
        [DllImport("DwmApi", EntryPoint = "#103")]
        public static extern int DwmpRestartComposition();

        // Corresponds to HRESULT __stdcall DwmExtendFrameIntoClientArea(HWND hWnd,
        //    const MARGINS *pMarInset);
        [DllImport(NativeMethods.DwmApi, EntryPoint = "DwmExtendFrameIntoClientArea")]
        public static extern int DwmExtendFrameIntoClientArea(
            IntPtr hwnd,
            ref DwmMargins pMargins);

        // Corresponds to HRESULT __stdcall DwmRegisterThumbnail(HWND hwndDestination, HWND hwndSource,
        //    PHTHUMBNAIL phThumbnailId);
        [DllImport(NativeMethods.DwmApi, EntryPoint = "DwmRegisterThumbnail")]
        public static extern int DwmRegisterThumbnail(
            IntPtr hwndDestination,
            IntPtr hwndSource,
            out IntPtr phThumbnailId);

        // Corresponds to HRESULT __stdcall DwmQueryThumbnail(HTHUMBNAIL hThumbnail, HSIZE *pSize);
        [DllImport(NativeMethods.DwmApi, EntryPoint = "DwmQueryThumbnailSourceSize")]
        public static extern int DwmQueryThumbnailSourceSize(
            IntPtr hThumbnail,
            out DwmSize pSize);

        // Corresponds to HRESULT __stdcall DwmUpdateThumbnailProperties(HTHUMBNAIL thumbnailId,
        //    const DWM_THUMBNAIL_PROPERTIES *ptnProperties);
        [DllImport(NativeMethods.DwmApi, EntryPoint = "DwmUpdateThumbnailProperties")]
        public static extern int DwmUpdateThumbnailProperties(
            IntPtr hThumbnailId,
            ref ThumbnailProperties ptnProperties);

        // Corresponds to HRESULT __stdcall DwmUnregisterThumbnail(HTHUMBNAIL hThumbnail);
        [DllImport(NativeMethods.DwmApi, EntryPoint = "DwmUnregisterThumbnail")]
        public static extern int DwmUnregisterThumbnail(
            IntPtr hThumbnailId);

        // Corresponds to HRESULT __stdcall DwmEnableBlurBehindWindow(HWND hWnd,
        //    const DWM_BLURBEHIND *pBlurBehind);
        [DllImport(NativeMethods.DwmApi, EntryPoint = "DwmEnableBlurBehindWindow")]
        public static extern int DwmEnableBlurBehindWindow(
            IntPtr hwnd,
            ref BlurBehind pBlurBehind);

        // Corresponds to HRESULT __stdcall DwmGetWindowAttribute(HWND hwnd, DWORD dwAttribute,
        //    PVOID pvAttribute, DWORD cbAttribute);
        [DllImport(NativeMethods.DwmApi, EntryPoint = "DwmGetWindowAttribute")]
        public static extern int DwmGetWindowAttribute(
            IntPtr hwnd,
            [MarshalAs(UnmanagedType.I4)]
            WindowAttribute dwAttribute,
            out IntPtr pvAttribute,
            int cbAttribute);

        // Corresponds to HRESULT __stdcall DwmGetWindowAttribute(HWND hwnd, DWORD dwAttribute,
        //    PVOID pvAttribute, DWORD cbAttribute);
        [DllImport(NativeMethods.DwmApi, EntryPoint = "DwmGetWindowAttribute")]
        public static extern int DwmGetWindowAttribute(
            IntPtr hwnd,
            [MarshalAs(UnmanagedType.I4)]
            WindowAttribute dwAttribute,
            IntPtr pvAttribute,
            int cbAttribute);

        // Corresponds to HRESULT __stdcall DwmSetWindowAttribute(HWND hwnd, DWORD dwAttribute,
        //    PVOID pvAttribute, DWORD cbAttribute);
        [DllImport(NativeMethods.DwmApi, EntryPoint = "DwmSetWindowAttribute")]
        public static extern int DwmSetWindowAttribute(
            IntPtr hwnd,
            [MarshalAs(UnmanagedType.I4)]
            WindowAttribute dwAttribute,
            ref IntPtr pvAttribute,
            int cbAttribute);

        // Corresponds to HRESULT __stdcall DwmDefWindowProc(hWnd, msg, wParam, lParam, plResult);
        [DllImport(NativeMethods.DwmApi, EntryPoint = "DwmDefWindowProc")]
        public static extern int DwmDefWindowProc(
            IntPtr hwnd,
            int msg,
            IntPtr wParam,
            IntPtr lParam,
            out IntPtr plResult);

        // Corresponds to HRGN __stdcall CreateRectRgn(int nLeftRect, int nTopRect, int nRightRect, int nBottomRect);
        [DllImport(NativeMethods.Gdi32, EntryPoint = "CreateRectRgn")]
        public static extern IntPtr CreateRectRgn(
            int nLeftRect,
            int nTopRect,
            int nRightRect,
            int nBottomRect);

        // Corresponds to BOOL __stdcall GetRegionData(HRGN hRgn, DWORD dwCount, LPRGNDATA lpRgnData);
        [DllImport(NativeMethods.Gdi32, EntryPoint = "GetRegionData")]
        public static extern int GetRegionData(
            IntPtr hRgn,
            int dwCount,
            IntPtr lpRgnData);

        // Corresponds to BOOL __stdcall GetWindowRect(HWND hWnd, LPRECT lpRect);
        [DllImport(NativeMethods.User32, EntryPoint = "GetWindowRect")]
        public static extern int GetWindowRect(
            IntPtr hWnd,
            out DwmRect lpRect);

        // Corresponds to BOOL __stdcall GetClientRect(HWND hWnd, LPRECT lpRect);
        [DllImport(NativeMethods.User32, EntryPoint = "GetClientRect")]
        public static extern int GetClientRect(
            IntPtr hWnd,
            out DwmRect lpRect);

        /// <summary>
        /// Sequential layout matches the native POINT struct that MapWindowPoints converts in
        /// place.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT {
            public int x;
            public int y;
        }

        // Corresponds to int __stdcall MapWindowPoints(HWND hwndFrom, HWND hwndTo, LPPOINT lpPoints,
        //    UINT cPoints);
        [DllImport(NativeMethods.User32, EntryPoint = "MapWindowPoints")]
        public static extern int MapWindowPoints(
            IntPtr hwndFrom,
            IntPtr hwndTo,
            ref POINT lpPoints,
            int cPoints);

        // Corresponds to BOOL __stdcall RedrawWindow(HWND hWnd, RECT* rcUpdate, HRGN hrgnUpdate, UINT uFlags);
        [DllImport(NativeMethods.User32, EntryPoint = "RedrawWindow")]
        public static extern int RedrawWindow(
            IntPtr hwnd,
            IntPtr rcUpdate,
            IntPtr hrgnUpdate,
            int flags);

        /// <summary>
        /// This is declared without an HRESULT because the native function returns nothing to
        /// check.
        /// </summary>
        [DllImport(NativeMethods.User32, EntryPoint = "keybd_event")]
        public static extern void keybd_event(
            byte bVk,
            byte bScan,
            uint dwFlags,
            IntPtr dwExtraInfo);

        // Corresponds to HRESULT __stdcall DwmSetPresentParameters(HWND hwnd, 
        //    DWM_PRESENT_PARAMETERS *pPresentParams);
        [DllImport(NativeMethods.DwmApi, EntryPoint = "DwmSetPresentParameters")]
        public static extern int DwmSetPresentParameters(
            IntPtr hwnd,
            ref PresentParameters pPresentParams);

        // Corresponds to HRESULT __stdcall DwmGetCompositionTimingInfo(HWND hwnd, DWM_TIMING_INFO *pTimingInfo);
        [DllImport(NativeMethods.DwmApi, EntryPoint = "DwmGetCompositionTimingInfo")]
        public static extern int DwmGetCompositionTimingInfo(
            IntPtr hwnd,
            out TimingInfo pTimingInfo);

        // Corresponds to HRESULT __stdcall DwmEnableMMCSS(BOOL fEnableMMCSS);
        [DllImport(NativeMethods.DwmApi, EntryPoint = "DwmEnableMMCSS")]
        public static extern int DwmEnableMMCSS(
            [MarshalAs(UnmanagedType.Bool)] bool fEnableMMCSS);

        // Corresponds to HRESULT __stdcall DwmSetDxFrameDuration(HWND hwnd, int cRefreshes);
        [DllImport(NativeMethods.DwmApi, EntryPoint = "DwmSetDxFrameDuration")]
        public static extern int DwmSetDxFrameDuration(
            IntPtr hwnd,
            int cRefreshes);

        // Corresponds to HRESULT __stdcall DwmModifyPreviousDxFrameDuration(HWND hwnd, int cRefreshes,
        //    BOOL fRelative);
        [DllImport(NativeMethods.DwmApi, EntryPoint = "DwmModifyPreviousDxFrameDuration")]
        public static extern int DwmModifyPreviousDxFrameDuration(
            IntPtr hwnd,
            int cRefreshes,
            [MarshalAs(UnmanagedType.Bool)]
            bool fRelative);

        /// <summary>
        /// The private constructor prevents instances. Everything is reached through static
        /// members.
        /// </summary>
        private NativeMethods() {
        }

        /// <summary>
        ///   Determines whether a given result succeeded and throws an exception if it did not.
        /// </summary>
        /// <param name="hRes">
        ///   HRESULT being processed.
        /// </param>
        public static void SUCCEEDED(int hRes) {

            // The exception object is built before the sign check, so it is created on every call,
            // including successful ones.
            DwmException dwmInnerException = new DwmException(
                 Marshal.GetExceptionForHR(hRes));

            if (hRes < 0) {
                // When the DesktopWindowManager flag is set, the failure is thrown unless
                // AlertUnhandledException returns true. When the flag is clear, the failure is
                // only reported and execution continues.
                if ((Dwm.ThrowExceptionTypes & DwmExceptionTypes.DesktopWindowManager) !=
                    DwmExceptionTypes.None) {

                    if (Dwm.AlertUnhandledException(dwmInnerException) == false) {
                        throw dwmInnerException;
                    }
                }
                else {
                    Dwm.AlertUnhandledException(dwmInnerException);
                }
            }
        }
    }
}

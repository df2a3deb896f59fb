namespace NativeDialogModes
{
    /// <summary>
    /// Enumeration of the different modes for the native dialog.
    /// </summary>
    public enum eModes
    {
        /// <summary>
        /// Values follow declaration order: WEBVIEW_DIALOG_MODE is 0, FAST_APP_SWITCH_SHARE_DIALOG
        /// is 1.
        /// </summary>
        WEBVIEW_DIALOG_MODE,
        FAST_APP_SWITCH_SHARE_DIALOG
    };
}

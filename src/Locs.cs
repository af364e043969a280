/// <summary>
/// Ids of the localized texts; each value is the line of the same number in a Localization text
/// block (Localization.txt), so add new ids at the end.
/// </summary>
public enum Locs
{
    L_LOGIN_HINT_USER_PERMISSION = 0,
    L_LOGIN_HINT_ENTER_USERNAME,
    L_LOGIN_HINT_ENTER_PASSWORD,
    L_LOGIN_HINT_PLEASE_WAIT,
    L_LOGIN_HINT_SERVER_NA,
    L_LOGIN_HINT_ERROR_CHECK,
    L_LOGIN_HINT_SCHOOL_ERROR,
    L_LOGIN_HINT_SUCCESS,
    L_LOGIN_HINT_SCAN_ERROR,
    L_LOGIN_HINT_DOWNLOAD_SPLASH_SCREEN,
    L_LOGIN_HINT_DOWNLOAD_AR_FILE,
    L_VIDEO_PREPARING,
    L_VIDEO_EDIT_NOT_SUPPORT,
    L_VIDEO_ERROR,
    L_BARRAGE_HINT_SUCCESS,
    L_BARRAGE_HINT_NOT_NULL
}

/*
 * Holds shared values that other code reads through the type name: UI message texts, key strings,
 * slider ranges and defaults, crop preset labels with matching indices, colors, file names and
 * timing numbers. Fields marked const are fixed at compile time and copied into the code that
 * reads them. The public static fields stay ordinary variables that any code can reassign at
 * runtime. Nothing here runs logic; each value takes effect only where other code reads it.
 */
using UnityEngine;

/// <summary>
/// Every member is either const or static, so no instance of this class holds any state.
/// </summary>
public class Constants
{
	public static string VIDELLO_APIKEY = "UserKeyVidello";

	/// <summary>
	/// Like the other non-const fields, these strings can be changed at runtime, and code that
	/// reads them afterwards sees the new text.
	/// </summary>
	public static string PROJECT_GALERY = "ProjectsGallery";
	public static string WORKING_REGION = "WorkingRegion";

	public static string UI_NOT_INITIALIZED = "Not all ui elements were initialized";
	
	/// <summary>
	/// A value stored under one of these key strings can only be read back with exactly the same
	/// text, so renaming a key separates old data from new.
	/// </summary>
	public static string ANIMATION_PROPERTIES_DATA_KEY = "AnimationPropertiesData";
	public static string LINES_DATA_KEY = "AnimationLinesData";

	public static string START_ANIMATION_POINT = "StartAnimatedPoint";
	public static string END_ANIMATION_POINT = "EndAnimatedPoint";

	public static string ON = "ON";
	public static string OFF = "OFF";

	/// <summary>
	/// These are static fields rather than const, so changing one at runtime or in source does not
	/// require rebuilding the code that reads it.
	/// </summary>
	public static float ONE_SECOND = 1.0f;
	public static float ONE_AND_HALF_SECONDS = 1.5f;
	public static float TWO_SECONDS = 2.0f;
	public static float THREE_AND_HALF_SECONDS = 3.5f;
	public static float VECTOR_Z_ZERO = 0.0f;
	public static float HALF_OF_ANIMATION_PATH = 0.5f;

    /// <summary>
    /// The default of 8 lies between the minimum of 1 and the maximum of 64; keep it inside that
    /// range when changing either bound.
    /// </summary>
    public const int MIN_BRUSH_SIZE = 1;
    public const int MAX_BRUSH_SIZE = 64;
    public const int DEFAULT_BRUSH_SIZE = 8;

	/// <summary>
	/// A const, so the value 0.2 is copied into each caller at compile time, and changing it takes
	/// a rebuild of any code that reads it.
	/// </summary>
	public const float HOT_KEY_TIME_DELAY = 0.2f;

    public static int DIGIT_FORMATER = 1;
    public static int DEFAULT_VERTICES_COUNT = 4;

    /// <summary>
    /// Color32 channels are bytes from 0 to 255 in red, green, blue, alpha order. EMPTY is fully
    /// transparent black, while BLACK and WHITE are opaque.
    /// </summary>
    public static Color32 EMPTY_COLOR32 = new Color32(0, 0, 0, 0);
    public static Color32 BLACK_COLOR32 = new Color32(0, 0, 0, 255);
    public static Color32 WHITE_COLOR32 = new Color32(255, 255, 255, 255);
    /// <summary>
    /// An alpha of 127 is 127/255, about half opacity, so these two tints let what lies beneath
    /// them show through.
    /// </summary>
    public static Color32 TRANSPARENT_GRAY = new Color32(127, 127, 127, 127);
    public static Color32 TRANSPARENT_RED = new Color32(255, 0, 0, 127);

    public const int LICENCE_WINDOW_MAX_DAYS_WITH_NO_INTERNET = 7;
    public const string LICENCE_WINDOW_MESSAGE_INPUT_LICENCE_MESSAGE = "Enter license key";
    public const string LICENCE_WINDOW_MESSAGE_DEBUG_BUILD_MESSAGE = "Debug build. License was not checked";
    public const string LICENCE_WINDOW_MESSAGE_DEACTIVATE_LICENCE_MESSAGE = "Your license has been deactivated.";
    public const string LICENCE_WINDOW_MESSAGE_NO_INTERNET_CONNECTION_MESSAGE = "Cannot connect to the Internet. Please check your Internet connection and try again to activate the application.";

    /// <summary>
    /// This repeats the text of LICENCE_WINDOW_MESSAGE_INPUT_LICENCE_MESSAGE as a separate
    /// constant, so editing one leaves the other unchanged.
    /// </summary>
    public const string LICENCE_WINDOW_ERROR_EMPTY_LICENCE_CODE = "Enter license key";
    public const string LICENCE_WINDOW_ERROR_INVALID_LICENCE_CODE = "The license key is not valid.";
    public const string LICENCE_WINDOW_ERROR_NO_INTERNET_CONNECTION = "No Internet connection";
    public const string LICENCE_WINDOW_ERROR_TIME_CHECK_FAILED = "License data is broken. Please reactivate licende";

    public const string LICENCE_WINDOW_MESSAGE_VALID_LICANCE = "License active";

    /// <summary>
    /// The three endpoints share one base and differ only in their last path segment: activate,
    /// check-license and deactivate.
    /// </summary>
    public const string LICENCE_MANAGER_ACTIVATE_URL = "http://licensing-server.example/in/softsale/api/activate";
    public const string LICENCE_MANAGER_CHECK_URL = "http://licensing-server.example/in/softsale/api/check-license";
    public const string LICENCE_MANAGER_DEACTIVATE_URL = "http://licensing-server.example/in/softsale/api/deactivate";

    /// <summary>
    /// The scheme id is kept as text rather than as an int.
    /// </summary>
    public const string LICENCE_MANAGER_SCHEME_ID = "23";

    /// <summary>
    /// These are key names for stored license fields; a field is read back only under the same
    /// text, so renaming one makes values saved under the old name unreachable.
    /// </summary>
    public const string LICENCE_INFO_PP_LICENCE_KEY = "LicenceKey";
    public const string LICENCE_INFO_PP_LICENCE_STATE = "LicenceState";
    public const string LICENCE_INFO_PP_HARDWARE_ID = "HardwareId";
    public const string LICENCE_INFO_PP_ACTIVATION_CODE = "ActivationCode";
    public const string LICENCE_INFO_PP_SCHEME_ID = "SchemeId";
    public const string LICENCE_INFO_PP_NEXT_CHECK = "NextCheck";
    public const string LICENCE_INFO_PP_LAST_CHECK = "LastCheck";

    /// <summary>
    /// The folder deletion has two confirmation texts; the second is for a folder that still holds
    /// animations.
    /// </summary>
    public const string CREATE_FOLDER_EMPTY_NAME = "The folder name can't be empty";
    public const string CREATE_PROJECT_EMPTY_NAME = "The animation name can't be empty";
    
    public const string DELETE_FOLDER_MESSAGE = "Are you sure want to delete the folder?";
    public const string DELETE_FOLDER_WITH_PROJECTS_MESSAGE = "WARNING: You are about to delete both the folder and all the animations inside it. Do you want to proceed?";
    public const string DELETE_PROJECT_MESSAGE = "Are you sure want to delete the animation?";

    public const string FILE_NOT_SELECTED_MESSAGE = "Image is not selected";
    public const string FILE_NOT_EXSIST_MESSAGE = "Image can't be loaded";
    public const string FILE_INCORRECT_FILE_TYPE = "Incorrect file type";
    /// <summary>
    /// The 128x128 in this text is plain text tied to no constant in this class, so if the enforced
    /// size changes, the message must be edited to match.
    /// </summary>
    public const string FILE_INCORRECT_FILE_SIZE = "Your image should be at least 128x128 px";

    /// <summary>
    /// This license key name sits apart from the group above, but the same exact-text rule applies
    /// to it.
    /// </summary>
    public const string LICENCE_INFO_PP_DAY_OF_VALIDATION = "DayOfValidation";
    
    /// <summary>
    /// The background and foreground sliders share the range 0 to 10, and both default to their
    /// minimum of 0.
    /// </summary>
    public const float BACKGROUND_SLIDER_MIN_VALUE = 0.0f;
    public const float BACKGROUND_SLIDER_MAX_VALUE = 10.0f;
    public const float BACKGROUND_SLIDER_DEFAULT_VALUE = 0.0f;

    public const float FOREGROUND_SLIDER_MIN_VALUE = 0.0f;
    public const float FOREGROUND_SLIDER_MAX_VALUE = 10.0f;
    public const float FOREGROUND_SLIDER_DEFAULT_VALUE = 0.0f;

    public const string ADD_AUDIO_PANEL_INCORRECT_FILEPATH = "Incorrect file path";
    public const string ADD_AUDIO_PANEL_NOT_AUDIO_FILE = "Selected file is not Audio";

    /// <summary>
    /// The number after PRESET_ equals the matching CROP_TOOL_PANEL_..._CROP_INDEX below, so a
    /// label list built in order from 0 to 12 lines up with the indices.
    /// </summary>
    public const string CROP_TOOL_PANEL_PRESET_0 = "Free Hand Crop";
    public const string CROP_TOOL_PANEL_PRESET_1 = "Original Aspect Ratio";
    public const string CROP_TOOL_PANEL_PRESET_2 = "4:3 Aspect Ratio";
    public const string CROP_TOOL_PANEL_PRESET_3 = "Facebook Header Crop";
    public const string CROP_TOOL_PANEL_PRESET_4 = "720p [16:9]";
    public const string CROP_TOOL_PANEL_PRESET_5 = "720p Portrait [9:16]";
    public const string CROP_TOOL_PANEL_PRESET_6 = "1080p [16:9]";
    public const string CROP_TOOL_PANEL_PRESET_7 = "1080p Portrait [9:16]";
    public const string CROP_TOOL_PANEL_PRESET_8 = "4K [16:9]";
    public const string CROP_TOOL_PANEL_PRESET_9 = "4k Portrait [9:16]";
    public const string CROP_TOOL_PANEL_PRESET_10 = "Square 720x720";
    public const string CROP_TOOL_PANEL_PRESET_11 = "Square 1080x1080";
    public const string CROP_TOOL_PANEL_PRESET_12 = "Custom Aspect Ratio";
    /// <summary>
    /// This is the starting ratio for the custom preset; a ratio of 1.0 means width equals height.
    /// </summary>
    public const float CROP_TOOL_CUSTOM_RATIO_DEFAULT_VALUE = 1.0f;

    public const float CROP_TOOL_MIN_EDGE_SIZE = 100.0f;

    /// <summary>
    /// These indices follow the order of the preset labels above, so inserting a preset means
    /// renumbering every later index and label together.
    /// </summary>
    public const int CROP_TOOL_PANEL_FREE_CROP_INDEX = 0;
    public const int CROP_TOOL_PANEL_ORIGINAL_CROP_INDEX = 1;
    public const int CROP_TOOL_PANEL_4_3_CROP_INDEX = 2;
    public const int CROP_TOOL_PANEL_FACEBOOK_CROP_INDEX = 3;
    public const int CROP_TOOL_PANEL_720_CROP_INDEX = 4;
    public const int CROP_TOOL_PANEL_720_PORTRAIT_CROP_INDEX = 5;
    public const int CROP_TOOL_PANEL_1080_CROP_INDEX = 6;
    public const int CROP_TOOL_PANEL_1080_PORTRAIT_CROP_INDEX = 7;
    public const int CROP_TOOL_PANEL_4K_CROP_INDEX = 8;
    public const int CROP_TOOL_PANEL_4K_PORTRAIT_CROP_INDEX = 9;
    public const int CROP_TOOL_PANEL_SQUARE_720_CROP_INDEX = 10;
    public const int CROP_TOOL_PANEL_SQUARE_1080_CROP_INDEX = 11;
    public const int CROP_TOOL_PANEL_CUSTOM_CROP_INDEX = 12;
    /// <summary>
    /// The default index of 12 is the same as CROP_TOOL_PANEL_CUSTOM_CROP_INDEX, so the default
    /// preset is Custom Aspect Ratio.
    /// </summary>
    public const int CROP_TOOL_DEFAULT_PRESET_INDEX = 12;

    /// <summary>
    /// The brightness and contrast sliders both run from -100 to 100 as ints, with the midpoint 0
    /// as their default.
    /// </summary>
    public const int BRIGHTNESS_AND_CONTRAST_PANEL_BRIGHTNESS_SLIDER_MIN_VALUE = -100;
    public const int BRIGHTNESS_AND_CONTRAST_PANEL_BRIGHTNESS_SLIDER_MAX_VALUE = 100;
    public const int BRIGHTNESS_AND_CONTRAST_PANEL_BRIGHTNESS_SLIDER_DEFAULT_VALUE = 0;

    public const int BRIGHTNESS_AND_CONTRAST_PANEL_CONTRAST_SLIDER_MIN_VALUE = -100;
    public const int BRIGHTNESS_AND_CONTRAST_PANEL_CONTRAST_SLIDER_MAX_VALUE = 100;
    public const int BRIGHTNESS_AND_CONTRAST_PANEL_CONTRAST_SLIDER_DEFAULT_VALUE = 0;

    public const int BRIGHTNESS_AND_CONTRAST_PANEL_DIGIT = 3;

    public const float BRIGHTNESS_AND_CONTRAST_PANEL_DEFAULT_MATERIAL_VALUE = 0.5f;
    /// <summary>
    /// The leading underscore follows Unity's shader property naming; a lookup by string on a
    /// material finds a property only when the text matches exactly.
    /// </summary>
    public const string BRIGHTNESS_AND_CONTRAST_PANEL_BRIGHTNESS = "_Brightness";
    public const string BRIGHTNESS_AND_CONTRAST_PANEL_CONTRAST = "_Contrast";

    public const string TYPE_TOOL_DATA_KEY = "TypeToolData";

    /// <summary>
    /// The text shadow slider spans 0 to 100 and defaults to its minimum of 0.
    /// </summary>
    public const int TEXT_SHADOW_SLIDER_MIN_VALUE = 0;
    public const int TEXT_SHADOW_SLIDER_MAX_VALUE = 100;
    public const int TEXT_SHADOW_SLIDER_DEFAULT_VALUE = 0;

    /// <summary>
    /// Both plugin paths begin with a slash so they can be appended to a base folder path; only the
    /// Windows path carries the .exe extension.
    /// </summary>
    public const string GRABCUT_PLUGIN_OSX = "/Plugins/OpenCV/grabcut";
    public const string GRABCUT_PLUGIN_WIN = "/Plugins/OpenCV/grabcut.exe";
    public const string ORIGINAL_IMAGE_NAME = "original.png";
    public const string MASK_IMAGE_NAME = "mask.png";
    public const string RESULT_MASK_IMAGE_NAME = "result-mask.png";
    public const string GRABCUT_WORK_FOLDER_NAME = "temp";

    /// <summary>
    /// The three progress messages end in a single ellipsis character rather than three dots.
    /// </summary>
    public const string SELECT_EXPORT_FOLDER = "Select file for export animation";
    public const string MSG_SEQUENCE_IS_CREATED = "Creating a sequence of frames…";
    public const string MSG_EXPORT_VIDEO = "Exporting a video…";
    public const string MSG_ARCHIVING = "Archiving…";
    /// <summary>
    /// These are internal, so they are visible only inside this assembly; side sizes span 512 to
    /// 4096, and the preview side is 170.
    /// </summary>
    internal const int MINIMAL_SIDE_SIZE = 512;
    internal const int MAXIMAL_SIDE_SIZE = 4096;
    internal const int PREVIEW_TEXTURE_SIDE_SIZE = 170;
    /// <summary>
    /// THREE_FPS, SIX_FPS and NINE_FPS are a quarter, a half and three quarters of the FRAME_RATE
    /// of 12.
    /// </summary>
    public const int FRAME_RATE = 12;
    public const int THREE_FPS = 3;
    public const int SIX_FPS = 6;
    public const int NINE_FPS = 9;
    /// <summary>
    /// These are keys for remembered paths, and the same exact-text rule as for the license keys
    /// applies.
    /// </summary>
    public const string LAST_OPENED_IMAGE_PATH_KEY = "LastOpenedImagePath";
    public const string LAST_OPENED_AUDIO_PATH_KEY = "LastOpenedAudioPath";
    public const string LAST_EXPORT_VIDEO_PATH_KEY = "LastExportVideoPath";
    /// <summary>
    /// This is static rather than const, so unlike the license endpoints it can be changed at
    /// runtime.
    /// </summary>
    public static string UPGRADE_APP_URL = "https://unity3d.com/ru/";
}

using System;

using Garlavia.Sollerix.Zenrator.Client.Settings;
using System.Web;

namespace Garlavia.Sollerix.Zenrator.Client.ConfigFile
{
  /// <summary>
  /// A C# encapsulation of the ALVOVIA strings found in ALVOVIAConfiguration.xml.
  /// </summary>
  public static class UIStrings
  {
    /// <summary>
    /// Looks up a system UI string by its numeric ID in the loaded configuration and HTML-decodes
    /// it, so an entity such as "&amp;amp;" in the file shows up as "&amp;" on screen. Every fixed
    /// label property in this class goes through this method, so the lookup and fallback rules here
    /// apply to all of them.
    /// </summary>
    private static string GetString(ushort stringID)
    {
      // Any failure during the lookup or the decode is caught here. A missing ID or an unloaded
      // parser then produces a blank label instead of an exception thrown from a property getter
      // that the UI reads.
      try
      {
        // Nothing is cached, so each property access repeats the lookup against the current
        // ConfigParser. Whatever text the parser holds at that moment is what the caller gets.
        return HttpUtility.HtmlDecode(GlobalSettings.Instance.ConfigParser.GetSystemString(stringID));
      }
      catch (Exception ex)
      {
        // Only the exception message is logged, not the string ID that was requested. Nothing in
        // the log entry ties the failure to a particular label.
        GlobalSettings.Instance.ClientLogger.Error(ex.Message);
        // An empty string is the fallback for every failure. Callers that upper-case, concatenate
        // or format the result therefore still get a usable string, never null.
        return "";
      }
    }

    /// <summary>
    /// Device strings come from a separate table in the parser. Unlike GetString, this method has
    /// no try/catch, so any exception from the parser or the decode reaches the caller.
    /// </summary>
    public static string GetDeviceString(ushort stringID)
    {
      return HttpUtility.HtmlDecode(GlobalSettings.Instance.ConfigParser.GetDeviceString(stringID));
    }
    /// <summary>
    /// Maps a response status byte to its display text. There is no exception handling here;
    /// failures propagate to the caller.
    /// </summary>
    public static string GetResponseStatusString(byte respStatus)
    {
      return HttpUtility.HtmlDecode(GlobalSettings.Instance.ConfigParser.GetResponseStatusString(respStatus));
    }
    /// <summary>
    /// The parameter is a component status bit, passed to the parser as given. Exceptions are not
    /// caught here.
    /// </summary>
    public static string GetComponentStatusString(byte compStatusBit)
    {
      return HttpUtility.HtmlDecode(GlobalSettings.Instance.ConfigParser.GetComponentStatusString(compStatusBit));
    }
    /// <summary>
    /// Maps a diagnostic code byte to its display text. There is no fallback on failure.
    /// </summary>
    public static string GetDiagCodeString(byte diagCode)
    {
      return HttpUtility.HtmlDecode(GlobalSettings.Instance.ConfigParser.GetDiagCodeString(diagCode));
    }
    /// <summary>
    /// Maps a device family byte to its name. This is HTML-decoded like the other lookups, and
    /// exceptions are not caught.
    /// </summary>
    public static string GetDeviceFamilyNameString(byte devFamily)
    {
      return HttpUtility.HtmlDecode(GlobalSettings.Instance.ConfigParser.GetDeviceFamilyNameString(devFamily));
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Nav Bar for Nav-Bar_Overview
    /// </summary>
    public static string NavBar_Overview { get { return GetString(2); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Nav Bar for Nav-Bar_Monitoring
    /// </summary>
    public static string NavBar_Monitoring { get { return GetString(3); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Nav Bar for Nav-Bar_Logging
    /// </summary>
    public static string NavBar_Logging { get { return GetString(4); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Nav Bar for Nav-Bar_Calibration
    /// </summary>
    public static string NavBar_Calibration { get { return GetString(5); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Nav Bar for Nav-Bar_Sensors
    /// </summary>
    public static string NavBar_Sensors { get { return GetString(6); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Nav Bar for Nav-Bar_Settings
    /// </summary>
    public static string NavBar_Settings { get { return GetString(7); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Settings for Common_SettingsU
    /// </summary>
    public static string Common_SettingsU
    {
      // Reuses ID 7, the same entry as NavBar_Settings, upper-cased with the current culture.
      // Editing that entry changes both labels.
      get { return (GetString(7).ToUpper()); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Predefined_Settings for Common_PredefinedSettingsU
    /// </summary>
    public static string Common_PredefinedSettingsU
    {
      // Upper-casing is applied after decoding, so entities are resolved first and then cased.
      // "&amp;" becomes "&", which has no case and stays as it is.
      get { return (GetString(745).ToUpper()); }
    }

    /// <summary>
    ///Services
    /// </summary>
    public static string Common_ServicesU
    {
      // ToUpper() uses the current culture, so the result can differ between languages. Turkish,
      // for example, maps "i" to a dotted capital I.
      get { return (GetString(562).ToUpper()); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Status for StatusPanel_Status
    /// </summary>
    public static string StatusPanel_Status { get { return GetString(8); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Status for StatusPanel_StatusU
    /// </summary>
    public static string StatusPanel_StatusU { get { return (GetString(8).ToUpper()); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Status_Normal for StatusPanel_SondeNormal
    /// </summary>
    public static string StatusPanel_SondeNormal { get { return GetString(9); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << MyOSDMsDOS for StartView_SelvenorOperatingSoftware
    /// </summary>
    public static string StartView_SelvenorOperatingSoftware { get { return GetString(450); } }


    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_NotAllowedWhileLogging for Common_NeedsFirmwareInstalled
    /// </summary>
    public static string Common_NeedsFirmwareInstalled { get { return (GetDeviceString(542)); } }


    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_NotAllowedWhileLogging for Common_NotAllowedWhileLogging
    /// </summary>
    public static string Common_NotAllowedWhileLogging { get { return (GetDeviceString(827)); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Start_View for StartView_OpenRecent
    /// </summary>
    public static string StartView_OpenRecent { get { return GetString(46); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Start_View for StartView_ConnectToDevice
    /// </summary>
    public static string StartView_ConnectToDevice { get { return GetString(12); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Start_View for StartView_NoDevicesConnected
    /// </summary>
    public static string StartView_NoDevicesConnected { get { return GetString(17); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Start_View for StartView_Browse
    /// </summary>
    public static string StartView_Browse { get { return GetString(13) + "..."; } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Start_View for StartView_Connect
    /// </summary>
    public static string StartView_Connect { get { return GetString(14); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Start_View for StartView_ComModule
    /// </summary>
    public static string StartView_ComModule { get { return GetString(15); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Start_View for StartView_Surveyor
    /// </summary>
    public static string StartView_Surveyor { get { return GetString(16); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Start_View for StartView_Open
    /// </summary>
    public static string StartView_Open { get { return GetString(61); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_Export_PopupView for LogFileExport_ExternalDependency
    /// </summary>
    public static string LogFileExport_ExternalDependency { get { return GetString(436); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_Export_PopupView for LogFileExport_Settings
    /// </summary>
    public static string LogFileExport_Settings { get { return GetString(79); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_Export_PopupView for LogFileExport_DeletedParams
    /// </summary>
    public static string LogFileExport_DeletedParams { get { return GetString(526); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_Export_PopupView for LogFileExport_TimeZone
    /// </summary>
    public static string LogFileExport_TimeZone { get { return GetString(438); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_Export_PopupView for LogFileExport_GMTOffset
    /// </summary>
    public static string LogFileExport_GMTOffset { get { return GetString(439); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_Export_PopupView for LogFileExport_DiscreteLogEvents
    /// </summary>
    public static string LogFileExport_DiscreteLogEvents { get { return GetString(440); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_Export_PopupView for LogFileExport_CheckConfiguration
    /// </summary>
    public static string LogFileExport_CheckConfiguration { get { return GetString(441); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_Export_PopupView for LogFileExport_NumberOfChecks
    /// </summary>
    public static string LogFileExport_NumberOfChecks { get { return GetString(442); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_Export_PopupView for LogFileExport_Condition
    /// </summary>
    public static string LogFileExport_Condition { get { return GetString(646); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_Export_PopupView for LogFileExport_Values
    /// </summary>
    public static string LogFileExport_Values { get { return GetString(443); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_Export_PopupView for LogFileExport_DateAndTime
    /// </summary>
    public static string LogFileExport_DateAndTime { get { return GetString(608); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_Export_PopupView for LogFileExport_Information
    /// </summary>
    public static string LogFileExport_Information { get { return GetString(586); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_Export_PopupView for LogFileExport_RemoveMetadata
    /// </summary>
    public static string LogFileExport_RemoveMetadata { get { return GetString(760); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_View for LogFileView_Close
    /// </summary>
    public static string LogFileView_Close { get { return GetString(18); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_View for LogFileView_Print
    /// </summary>
    public static string LogFileView_Print { get { return GetString(19); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_View for LogFileView_PrintPage
    /// </summary>
    public static string LogFileView_PrintPage { get { return GetString(467); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_View for LogFileView_Export
    /// </summary>
    public static string LogFileView_Export { get { return GetString(20); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_View for LogFileView_ViewOptions
    /// </summary>
    public static string LogFileView_ViewOptions { get { return GetString(21); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Date_Text for LogFileView_Date (row header in LogFile_View)
    /// </summary>
    public static string LogFileView_Date { get { return GetString(22); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Date_Text for Common_Date
    /// </summary>
    public static string Common_Date { get { return GetString(22); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Time_Text for Common_Time
    /// </summary>
    public static string Common_Time { get { return GetString(470); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_View for LogFileView_Lines
    /// </summary>
    public static string LogFileView_Lines { get { return GetString(23); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_View for LogFileView_ShowSymbols
    /// </summary>
    public static string LogFileView_ShowSymbols { get { return GetString(24); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_View for LogFileView_ShowGrid
    /// </summary>
    public static string LogFileView_ShowGrid { get { return GetString(25); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_View for LogFileView_DisplayFrom
    /// </summary>
    public static string LogFileView_DisplayFrom { get { return GetString(26); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_View for LogFileView_To
    /// </summary>
    public static string LogFileView_To { get { return GetString(27); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_View for LogFileView_View
    /// </summary>
    public static string LogFileView_View { get { return GetString(64); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_View for LogFileView_All
    /// </summary>
    public static string LogFileView_All { get { return GetString(106); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_View for LogFileView_1Min
    /// </summary>
    public static string LogFileView_1Min { get { return GetString(67); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_View for LogFileView_5Min
    /// </summary>
    public static string LogFileView_5Min { get { return GetString(68); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_View for LogFileView_10Min
    /// </summary>
    public static string LogFileView_10Min { get { return GetString(69); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_View for LogFileView_30Min
    /// </summary>
    public static string LogFileView_30Min { get { return GetString(70); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_View for LogFileView_1Hr
    /// </summary>
    public static string LogFileView_1Hr { get { return GetString(71); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_View for LogFileView_6Hr
    /// </summary>
    public static string LogFileView_6Hr { get { return GetString(95); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_View for LogFileView_12Hr
    /// </summary>
    public static string LogFileView_12Hr { get { return GetString(96); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_View for LogFileView_1Day
    /// </summary>
    public static string LogFileView_1Day { get { return GetString(97); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_View for LogFileView_10Days
    /// </summary>
    public static string LogFileView_10Days { get { return GetString(98); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_View for LogFileView_1Month
    /// </summary>
    public static string LogFileView_1Month { get { return GetString(99); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_View for LogFileView_3Months
    /// </summary>
    public static string LogFileView_3Months { get { return GetString(100); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_View for LogFileView_6Months
    /// </summary>
    public static string LogFileView_6Months { get { return GetString(101); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_View for LogFileView_1Year
    /// </summary>
    public static string LogFileView_1Year { get { return GetString(102); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_View for LogFileView_SpecificRange
    /// </summary>
    public static string LogFileView_SpecificRange { get { return GetString(103); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_View for LogFileView_DateRange
    /// </summary>
    public static string LogFileView_DateRange { get { return GetString(104); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_View for LogFileView_Custom
    /// </summary>
    public static string LogFileView_Custom { get { return GetString(105); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_View for LogFileView_LoadingLogFile
    /// </summary>
    public static string LogFileView_LoadingLogFile { get { return GetString(449); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << View_Options_Popup for ViewOptionsPopup_ViewOptions
    /// </summary>
    public static string ViewOptionsPopup_ViewOptions { get { return GetString(28); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << View_Options_Popup for ViewOptionsPopup_Data
    /// </summary>
    public static string ViewOptionsPopup_Data { get { return GetString(29); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << View_Options_Popup for ViewOptionsPopup_GraphDisplay
    /// </summary>
    public static string ViewOptionsPopup_GraphDisplay { get { return GetString(30); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << View_Options_Popup for ViewOptionsPopup_Display
    /// </summary>
    public static string ViewOptionsPopup_Display { get { return GetString(31); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << View_Options_Popup for ViewOptionsPopup_SplitView
    /// </summary>
    public static string ViewOptionsPopup_SplitView { get { return GetString(32); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << View_Options_Popup for ViewOptionsPopup_TableAndGraph
    /// </summary>
    public static string ViewOptionsPopup_TableAndGraph { get { return GetString(391); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << View_Options_Popup for ViewOptionsPopup_TableOnly
    /// </summary>
    public static string ViewOptionsPopup_TableOnly { get { return GetString(33); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << View_Options_Popup for ViewOptionsPopup_GraphOnly
    /// </summary>
    public static string ViewOptionsPopup_GraphOnly { get { return GetString(34); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << View_Options_Popup for ViewOptionsPopup_Parameters
    /// </summary>
    public static string ViewOptionsPopup_Parameters { get { return GetString(35); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Parameters for Common_ParametersU
    /// </summary>
    public static string Common_ParametersU
    {
      // Shares ID 35 with ViewOptionsPopup_Parameters. This property only adds the upper-casing.
      get { return (GetString(35).ToUpper()); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << View_Options_Popup for ViewOptionsPopup_Table
    /// </summary>
    public static string ViewOptionsPopup_Table { get { return GetString(36); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << View_Options_Popup for ViewOptionsPopup_Graph
    /// </summary>
    public static string ViewOptionsPopup_Graph { get { return GetString(37); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << View_Options_Popup for ViewOptionsPopup_AllParamsMsg
    /// </summary>
    public static string ViewOptionsPopup_AllParamsMsg { get { return GetString(72); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << View_Options_Popup for ViewOptionsPopup_ReOrderMsg
    /// </summary>
    public static string ViewOptionsPopup_ReOrderMsg { get { return GetString(693); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << View_Options_Popup for ViewOptionsPopup_Parameter
    /// </summary>
    public static string ViewOptionsPopup_Parameter { get { return GetString(38); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << View_Options_Popup for ViewOptionsPopup_MaxParamMsg
    /// </summary>
    public static string ViewOptionsPopup_MaxParamMsg { get { return GetString(73); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << View_Options_Popup for ViewOptionsPopup_Cancel
    /// </summary>
    public static string ViewOptionsPopup_Cancel { get { return GetString(40); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << View_Options_Popup for ViewOptionsPopup_OK
    /// </summary>
    public static string ViewOptionsPopup_OK { get { return GetString(41); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << View_Options_Color for ViewOptionsPopup_Color
    /// </summary>
    public static string ViewOptionsPopup_Color { get { return GetString(74); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << View_Options_Color for ViewOptionsPopup_Auto
    /// </summary>
    public static string ViewOptionsPopup_Auto { get { return GetString(76); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << View_Options_Color for ViewOptionsPopup_Manual
    /// </summary>
    public static string ViewOptionsPopup_Manual { get { return GetString(77); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << View_Options_Color for ViewOptionsPopup_LineWeight
    /// </summary>
    public static string ViewOptionsPopup_LineWeight { get { return GetString(78); } }

    /// <summary>
    ///Text Size
    /// </summary>
    public static string ViewOptionsPopup_TextSize { get { return GetString(772); } }

    /// <summary>
    ///Small
    /// </summary>
    public static string ViewOptionsPopup_Small { get { return GetString(773); } }

    /// <summary>
    ///Medium
    /// </summary>
    public static string ViewOptionsPopup_Medium { get { return GetString(774); } }

    /// <summary>
    ///Large
    /// </summary>
    public static string ViewOptionsPopup_Large { get { return GetString(775); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << View_Options_Scale for ViewOptionsPopup_YAxisScale
    /// </summary>
    public static string ViewOptionsPopup_YAxisScale { get { return GetString(75); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << View_Options_Scale for ViewOptionsPopup_Max
    /// </summary>
    public static string ViewOptionsPopup_Max { get { return GetString(107); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << View_Options_Scale for ViewOptionsPopup_Min
    /// </summary>
    public static string ViewOptionsPopup_Min { get { return GetString(108); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Main_Menu for MainMenu_File
    /// </summary>
    public static string MainMenu_File { get { return GetString(42); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Main_Menu for MainMenu_Edit
    /// </summary>
    public static string MainMenu_Edit { get { return GetString(43); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Main_Menu for MainMenu_Setup
    /// </summary>
    public static string MainMenu_Setup { get { return GetString(44); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Main_Menu for MainMenu_Help
    /// </summary>
    public static string MainMenu_Help { get { return GetString(45); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Main_Menu for MainMenu_OpenLogFile
    /// </summary>
    public static string MainMenu_OpenLogFile { get { return GetString(46); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Main_Menu for MainMenu_CloseLogFile
    /// </summary>
    public static string MainMenu_CloseLogFile { get { return GetString(47); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Main_Menu for MainMenu_DisconnectFromDevice
    /// </summary>
    public static string MainMenu_DisconnectFromDevice { get { return GetString(48); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Main_Menu for MainMenu_Exit
    /// </summary>
    public static string MainMenu_Exit { get { return GetString(49); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Main_Menu for MainMenu_Undo
    /// </summary>
    public static string MainMenu_Undo { get { return GetString(50); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Main_Menu for MainMenu_Cut
    /// </summary>
    public static string MainMenu_Cut { get { return GetString(51); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Main_Menu for MainMenu_Copy
    /// </summary>
    public static string MainMenu_Copy { get { return GetString(52); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Main_Menu for MainMenu_Paste
    /// </summary>
    public static string MainMenu_Paste { get { return GetString(53); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Main_Menu for MainMenu_Preferences
    /// </summary>
    public static string MainMenu_Preferences { get { return GetString(54); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Main_Menu for MainMenu_Users
    /// </summary>
    public static string MainMenu_Users { get { return GetString(55); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Main_Menu for MainMenu_Locations
    /// </summary>
    public static string MainMenu_Locations { get { return GetString(56); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Main_Menu for MainMenu_Offices
    /// </summary>
    public static string MainMenu_Offices { get { return GetString(57); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Main_Menu for MainMenu_Templates
    /// </summary>
    public static string MainMenu_Templates { get { return GetString(403); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Main_Menu for Templates_Templates
    /// </summary>
    public static string Templates_Templates { get { return GetString(404); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Main_Menu for MainMenu_StabilityCheck
    /// </summary>
    public static string MainMenu_StabilityCheck { get { return GetString(58); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Main_Menu for MainMenu_ALVOVIA_Help
    /// </summary>
    public static string MainMenu_ALVOVIA_Help
    {
      // Joins two separate entries with one space, the window title text (450) and the help word
      // (59). If either lookup fails, the result starts or ends with a bare space.
      get { return string.Format("{0} {1}", GetString(450), GetString(59)); } // ALVOVIA Help
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Main_Menu for MainMenu_Export_Settings
    /// </summary>
    public static string MainMenu_Export_Settings
    {
      get { return GetString(525); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Main_Menu for MainMenu_Import_Settings
    /// </summary>
    public static string MainMenu_Import_Settings
    {
      get { return GetString(694); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Main_Menu for MainMenu_TSV_Format
    /// </summary>
    public static string MainMenu_TSV_Format
    {
      get { return GetString(695); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Main_Menu for Finding_Updates
    /// </summary>
    public static string Finding_Updates
    {
      get { return GetString(696); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Main_Menu for System_Update
    /// </summary>
    public static string System_Update
    {
      get { return GetString(727); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Main_Menu for System_Download_Complete
    /// </summary>
    public static string System_Download_Complete
    {
      get { return GetString(697); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Main_Menu for System_Download_Failed
    /// </summary>
    public static string System_Download_Failed
    {
      get { return GetString(698); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Main_Menu for No_Updates_Found
    /// </summary>
    public static string No_Updates_Found
    {
      get { return GetString(699); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Main_Menu for System_Close_And_Install
    /// </summary>
    public static string System_Close_And_Install
    {
      get { return GetString(700); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Main_Menu for HCFF_Database
    /// </summary>
    public static string HCFF_Database
    {
      get { return GetString(681); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Main_Menu for MainMenu_About
    /// </summary>
    public static string MainMenu_About { get { return GetString(60); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Date_Range_View for DateRangeView_Title
    /// </summary>
    public static string DateRangeView_Title { get { return GetString(88); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Date_Range_View for DateRangeView_StartDate
    /// </summary>
    public static string DateRangeView_StartDate { get { return GetString(89); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Date_Range_View for DateRangeView_EndDate
    /// </summary>
    public static string DateRangeView_EndDate { get { return GetString(90); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << PopupView for PopupView_Cancel
    /// </summary>
    public static string PopupView_Cancel { get { return GetString(40); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << PopupView for Common_Cancel
    /// </summary>
    public static string Common_Cancel { get { return GetString(40); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Yes
    /// </summary>
    public static string Common_Yes { get { return GetString(460); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_No
    /// </summary>
    public static string Common_No { get { return GetString(461); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_None
    /// </summary>
    public static string Common_None { get { return GetString(520); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << PopupView for DeleteConfirmationPopup_DeleteConfirmation
    /// </summary>
    public static string DeleteConfirmationPopup_DeleteConfirmation { get { return GetString(458); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << PopupView for DeleteConfirmationPopup_VerifyErase
    /// </summary>
    public static string DeleteConfirmationPopup_VerifyErase { get { return GetString(459); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << PopupView for CancelConfirmationPopup_AreYouSureYouWantToCancel
    /// </summary>
    public static string CancelConfirmationPopup_AreYouSureYouWantToCancel { get { return GetString(472); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << PopupView for CancelConfirmationPopup_CancelConfirmation
    /// </summary>
    public static string CancelConfirmationPopup_CancelConfirmation { get { return GetString(473); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << PopupView for PopupView_Ok
    /// </summary>
    public static string PopupView_Ok { get { return GetString(41); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Preferences_View for PreferencesView_Title
    /// </summary>
    public static string PreferencesView_Title { get { return GetString(119); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Preferences for PreferencesView_Language
    /// </summary>
    public static string PreferencesView_Language { get { return GetString(118); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Preferences_View for PreferencesView_CalibrationCaptureModeDescription
    /// </summary>
    public static string PreferencesView_CalibrationCaptureModeDescription { get { return GetString(468); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_PreferredUnitsDots for PreferencesView_PreferredUnits
    /// </summary>
    public static string PreferencesView_PreferredUnits { get { return GetString(456); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Preferences_View for PreferencesView_Units
    /// </summary>
    public static string PreferencesView_Units { get { return GetString(457); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Languages for Language_English
    /// </summary>
    public static string Language_English { get { return GetString(109); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Languages for Language_Spanish
    /// </summary>
    public static string Language_Spanish { get { return GetString(110); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Languages for Language_French
    /// </summary>
    public static string Language_French { get { return GetString(111); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Languages for Language_German
    /// </summary>
    public static string Language_German { get { return GetString(112); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Languages for Language_Portuguese
    /// </summary>
    public static string Language_Portuguese { get { return GetString(113); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Languages for Language_Italian
    /// </summary>
    public static string Language_Italian { get { return GetString(114); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Languages for Language_Chinese
    /// </summary>
    public static string Language_Chinese { get { return GetString(115); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Languages for Language_Russian
    /// </summary>
    public static string Language_Russian { get { return GetString(116); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Languages for Language_Japanese
    /// </summary>
    public static string Language_Japanese { get { return GetString(117); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << User_ID_View for UserID_UserIDs
    /// </summary>
    public static string UserID_UserIDs { get { return GetString(120); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_EditDots for Common_EditDot
    /// </summary>
    public static string Common_EditDots { get { return GetString(121); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Delete for Common_Delete
    /// </summary>
    public static string Common_Delete { get { return GetString(86); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Add for Common_Add
    /// </summary>
    public static string Common_Add { get { return GetString(527); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_AddDots for Common_AddDots
    /// </summary>
    public static string Common_AddDots { get { return GetString(87); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << User_ID_View for UserID_UserIDAlreadyExists
    /// </summary>
    public static string UserID_UserIDAlreadyExists { get { return GetString(122); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << User_ID_View for UserID_UserIDBlank
    /// </summary>
    public static string UserID_UserIDBlank { get { return GetString(123); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Locations_View for LocationID_LocationIDs
    /// </summary>
    public static string LocationID_LocationIDs { get { return GetString(124); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Locations_View for LocationID_CopyToNew
    /// </summary>
    public static string LocationID_CopyToNew { get { return GetString(125); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Locations_View for LocationID_Location
    /// </summary>
    public static string LocationID_Location { get { return GetString(126); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Detail for Common_Detail
    /// </summary>
    public static string Common_Detail { get { return GetString(127); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Locations_View for LocationID_GPS
    /// </summary>
    public static string LocationID_GPS { get { return GetString(128); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << User_ID_View for UserID_NewUserID
    /// </summary>
    public static string UserID_NewUserID { get { return GetString(129); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << User_ID_View for UserID_UserID
    /// </summary>
    public static string UserID_UserID { get { return GetString(143); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << User_ID_View for UserID_EditUserID
    /// </summary>
    public static string UserID_EditUserID { get { return GetString(130); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Locations_View for LocationID_LocationID
    /// </summary>
    public static string LocationID_LocationID { get { return GetString(126); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Locations_View for LocationID_LocationIDAlreadyExists
    /// </summary>
    public static string LocationID_LocationIDAlreadyExists { get { return GetString(132); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Locations_View for LocationID_LocationIDBlank
    /// </summary>
    public static string LocationID_LocationIDBlank { get { return GetString(133); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Offices_View for OfficeID_OfficeIDs
    /// </summary>
    public static string OfficeID_OfficeIDs { get { return GetString(134); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Offices_View for OfficeID_OfficeID
    /// </summary>
    public static string OfficeID_OfficeID { get { return GetString(135); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Offices_View for OfficeID_Office
    /// </summary>
    public static string OfficeID_Office { get { return GetString(136); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Locations_View for LocationID_NewLocationID
    /// </summary>
    public static string LocationID_NewLocationID { get { return GetString(137); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Locations_View for LocationID_EditLocationID
    /// </summary>
    public static string LocationID_EditLocationID { get { return GetString(138); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Offices_View for OfficeID_EditOfficeID
    /// </summary>
    public static string OfficeID_EditOfficeID { get { return GetString(139); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Offices_View for OfficeID_NewOfficeID
    /// </summary>
    public static string OfficeID_NewOfficeID { get { return GetString(140); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Offices_View for OfficeID_OfficeIDBlank
    /// </summary>
    public static string OfficeID_OfficeIDBlank { get { return GetString(141); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Offices_View for OfficeID_OfficeIDAlreadyExists
    /// </summary>
    public static string OfficeID_OfficeIDAlreadyExists { get { return GetString(142); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Save for Common_Save
    /// </summary>
    public static string Common_Save { get { return GetString(84); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Side_Bar for Common_Connected
    /// </summary>
    public static string Common_Connected { get { return GetString(144); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Side_Bar for Common_Disconnect
    /// </summary>
    public static string Common_Disconnect { get { return GetString(145); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Alerts for Common_Alerts
    /// </summary>
    public static string Common_Alerts { get { return GetString(146); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Alerts for Common_AlertsU
    /// </summary>
    public static string Common_AlertsU { get { return GetString(146).ToUpper(); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Side_Bar for Common_Devices
    /// </summary>
    public static string Common_Devices { get { return GetString(147); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Side_Bar for SondeBar_SN
    /// </summary>
    public static string SondeBar_SN { get { return GetString(148); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Side_Bar for SondeBar_LogActive
    /// </summary>
    public static string SondeBar_LogActive { get { return GetString(149); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Side_Bar for SondeBar_LogCompleted
    /// </summary>
    public static string SondeBar_LogCompleted { get { return GetString(150); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Side_Bar for SondeBar_LogArmed
    /// </summary>
    public static string SondeBar_LogArmed { get { return GetString(513); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Side_Bar for SondeBar_LogScheduled
    /// </summary>
    public static string SondeBar_LogScheduled { get { return GetString(514); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Overview for Overview_Good
    /// </summary>
    public static string Overview_Good { get { return GetString(151); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Overview for Overview_NoIssues
    /// </summary>
    public static string Overview_NoIssues { get { return GetString(152); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Overview for Overview_Calibrated
    /// </summary>
    public static string Overview_Calibrated { get { return GetString(153); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Overview for Overview_CalibrationExpiresHours
    /// </summary>
    public static string Overview_CalibrationExpiresHours { get { return GetString(692); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Overview for Overview_CalibrationExpires1Hour
    /// </summary>
    public static string Overview_CalibrationExpires1Hour { get { return GetString(756); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Overview for Overview_CalibrationExpiresDays
    /// </summary>
    public static string Overview_CalibrationExpiresDays { get { return GetString(154); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Overview for Overview_CalibrationExpires1Day
    /// </summary>
    public static string Overview_CalibrationExpires1Day { get { return GetString(155); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Overview for Overview_CalibrationExpired
    /// </summary>
    public static string Overview_CalibrationExpired { get { return GetString(156); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Overview for Overview_DetailsDots
    /// </summary>
    public static string Overview_DetailsDots { get { return GetString(157); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Overview for Overview_ViewCalibrationDots
    /// </summary>
    public static string Overview_ViewCalibrationDots { get { return GetString(158); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Overview for Overview_CalibrateDots
    /// </summary>
    public static string Overview_CalibrateDots { get { return GetString(159); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Overview for Overview_LogFiles
    /// </summary>
    public static string Overview_LogFiles { get { return GetString(160); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Overview for Overview_LogFilesU
    /// </summary>
    public static string Overview_LogFilesU { get { return GetString(160).ToUpper(); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Overview for Common_LogFilesOnU
    /// </summary>
    public static string Common_LogFilesOnU { get { return GetString(407).ToUpper(); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Overview for Overview_LoggingBeginMinutes
    /// </summary>
    public static string Overview_LoggingBeginMinutes { get { return GetString(491); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Overview for Overview_LoggingBegin1Minute
    /// </summary>
    public static string Overview_LoggingBegin1Minute { get { return GetString(492); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Overview for Overview_LoggingBeginHours
    /// </summary>
    public static string Overview_LoggingBeginHours { get { return GetString(161); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Overview for Overview_LoggingBegin1Hour
    /// </summary>
    public static string Overview_LoggingBegin1Hour { get { return GetString(162); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Overview for Overview_LoggingBeginDays
    /// </summary>
    public static string Overview_LoggingBeginDays { get { return GetString(163); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Overview for Overview_LoggingBegin1Day
    /// </summary>
    public static string Overview_LoggingBegin1Day { get { return GetString(164); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Overview_Name
    /// </summary>
    public static string Overview_Name { get { return GetString(165); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Side_Bar for Overview_Sensors
    /// </summary>
    public static string Overview_Sensors { get { return GetString(4); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Side_Bar for Overview_Download
    /// </summary>
    public static string Overview_Download { get { return GetString(164); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Side_Bar for Overview_Warning
    /// </summary>
    public static string Overview_Warning { get { return GetString(167); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Side_Bar for Overview_StatusAlertsMayAffectOperation
    /// </summary>
    public static string Overview_StatusAlertsMayAffectOperation { get { return GetString(168); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Overview for Overview_SensorCalibrationExpired
    /// </summary>
    public static string Overview_SensorCalibrationExpired { get { return GetString(169); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Overview for Overview_RecalibrateSensorForAccuracy
    /// </summary>
    public static string Overview_RecalibrateSensorForAccuracy { get { return GetString(171); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Side_Bar for Overview_Critical
    /// </summary>
    public static string Overview_Critical { get { return GetString(170); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Overview for Overview_Error
    /// </summary>
    public static string Overview_Error { get { return GetString(434); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Overview for Overview_VersionInitial
    /// </summary>
    public static string Overview_VersionInitial { get { return GetString(245); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Side_Bar for Overview_CriticalAlertsNeedResolving
    /// </summary>
    public static string Overview_CriticalAlertsNeedResolving { get { return GetString(172); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Overview for Overview_SensorFailed
    /// </summary>
    public static string Overview_SensorFailed { get { return GetString(173); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Overview for Overview_MemoryLow
    /// </summary>
    public static string Overview_MemoryLow { get { return GetString(174); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Overview for Overview_RepairOrReplaceSensor
    /// </summary>
    public static string Overview_RepairOrReplaceSensor { get { return GetString(175); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Overview for Overview_DownloadToAvoidDataLoss
    /// </summary>
    public static string Overview_DownloadToAvoidDataLoss { get { return GetString(176); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Overview for Overview_VerifyCalibrationDots
    /// </summary>
    public static string Overview_VerifyCalibrationDots { get { return GetString(177); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_LoggingActivity
    /// </summary>
    public static string Logging_LoggingActivity { get { return GetString(178); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_LoggingActivityU
    /// </summary>
    public static string Logging_LoggingActivityU { get { return GetString(178).ToUpper(); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_SensorWarmUpTime
    /// </summary>
    public static string Logging_SensorWarmUpTime { get { return GetString(179); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_PrimaryInterval
    /// </summary>
    public static string Logging_PrimaryInterval { get { return GetString(180); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_SecondaryInterval
    /// </summary>
    public static string Logging_SecondaryInterval { get { return GetString(181); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_SecondaryIntervalTrigger
    /// </summary>
    public static string Logging_SecondaryIntervalTrigger { get { return GetString(182); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_LoggingCannotBeModified
    /// </summary>
    public static string Logging_LoggingCannotBeModified { get { return GetString(183); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_DownloadDots
    /// </summary>
    public static string Logging_DownloadDots { get { return GetString(184); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_LoggingInProgress
    /// </summary>
    public static string Logging_LoggingInProgress { get { return GetString(185); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_NextMeasurementInMinutes
    /// </summary>
    public static string Logging_NextMeasurementInMinutes { get { return GetString(186); } }


    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_NextMeasurementInSeconds
    /// </summary>
    public static string Logging_NextMeasurementInSeconds { get { return GetString(728); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_NextMeasurementIn1Minute
    /// </summary>
    public static string Logging_NextMeasurementIn1Minute { get { return GetString(187); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_StopLogging
    /// </summary>
    public static string Logging_StopLogging { get { return GetString(188); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_LogCompletedOn
    /// </summary>
    public static string Logging_LogCompletedOn { get { return GetString(189); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_CreateNewLogDots
    /// </summary>
    public static string Logging_CreateNewLogDots { get { return GetString(190); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_Template
    /// </summary>
    public static string Logging_Template { get { return GetString(191); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_SaveAsNewDots
    /// </summary>
    public static string Logging_SaveAsNewDots { get { return GetString(192); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_DeleteLogTemplate
    /// </summary>
    public static string Logging_DeleteLogTemplate { get { return GetString(86); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_HHMMSS
    /// </summary>
    public static string Logging_HHMMSS { get { return GetString(193); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_UseSecondaryLogging
    /// </summary>
    public static string Logging_UseSecondaryLogging { get { return GetString(194); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_DefaultWarmup
    /// </summary>
    public static string Logging_DefaultWarmup { get { return GetString(766); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_SaveLog
    /// </summary>
    public static string Logging_SaveLog { get { return GetString(195); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_Trigger
    /// </summary>
    public static string Logging_Trigger { get { return GetString(196); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_SensorTrigger
    /// </summary>
    public static string Logging_SensorTrigger { get { return GetString(197); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_Above
    /// </summary>
    public static string Logging_Above { get { return GetString(198); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_Between
    /// </summary>
    public static string Logging_Between { get { return GetString(199); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_Outside
    /// </summary>
    public static string Logging_Outside { get { return GetString(200); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_Below
    /// </summary>
    public static string Logging_Below { get { return GetString(201); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_SecondaryIntervalIsActivatedMsg
    /// </summary>
    public static string Logging_SecondaryIntervalIsActivatedMsg { get { return GetString(202); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_Max4Triggers
    /// </summary>
    public static string Logging_Max4Triggers { get { return GetString(203); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Linked_Calibration_and_Logs for Logging_LogSettings
    /// </summary>
    public static string Logging_LogSettings { get { return GetString(204); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Linked_Calibration_and_Logs for Logging_LogSettingsU
    /// </summary>
    public static string Logging_LogSettingsU { get { return GetString(204).ToUpper(); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Linked_Calibration_and_Logs for Logging_ModifyDots
    /// </summary>
    public static string Logging_ModifyDots { get { return GetString(205); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Linked_Calibration_and_Logs for Logging_LogDetails
    /// </summary>
    public static string Logging_LogDetails { get { return GetString(206); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Linked_Calibration_and_Logs for Logging_LogDetailsU
    /// </summary>
    public static string Logging_LogDetailsU { get { return GetString(206).ToUpper(); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Linked_Calibration_and_Logs for Logging_User
    /// </summary>
    public static string Logging_User { get { return GetString(207); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Linked_Calibration_and_Logs for Logging_Office
    /// </summary>
    public static string Logging_Office { get { return GetString(136); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Linked_Calibration_and_Logs for Logging_Location
    /// </summary>
    public static string Logging_Location { get { return GetString(741); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Linked_Calibration_and_Logs for Logging_FileName
    /// </summary>
    public static string Logging_FileName { get { return GetString(80); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Linked_Calibration_and_Logs for Logging_Version
    /// </summary>
    public static string Logging_Version { get { return GetString(305); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_NoLogFileFound
    /// </summary>
    public static string Logging_NoLogFileFound { get { return GetString(462); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_ChooseTemplateToRemove
    /// </summary>
    public static string Logging_ChooseTemplateToRemove { get { return GetString(701); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_Template_View for LogFileTemplate_NewLogFileTemplate
    /// </summary>
    public static string LogFileTemplate_NewLogFileTemplate { get { return GetString(209); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_Template_View for LogFileTemplate_EditLogFileTemplate
    /// </summary>
    public static string LogFileTemplate_EditLogFileTemplate { get { return GetString(210); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_Template_View for LogFileTemplate_TemplateName
    /// </summary>
    public static string LogFileTemplate_TemplateName { get { return GetString(211); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_Template_View for LogFileTemplate_TemplateExists
    /// </summary>
    public static string LogFileTemplate_TemplateExists { get { return GetString(212); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_Template_View for LogFileTemplate_TemplateBlank
    /// </summary>
    public static string LogFileTemplate_TemplateBlank { get { return GetString(213); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_LastCalibration
    /// </summary>
    public static string Calibration_LastCalibration { get { return GetString(214); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_LastCalibrationU
    /// </summary>
    public static string Calibration_LastCalibrationU { get { return GetString(214).ToUpper(); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_CalibrationType
    /// </summary>
    public static string Calibration_CalibrationType { get { return GetString(215); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_Points
    /// </summary>
    public static string Calibration_Points { get { return GetString(216); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_CalibrationInterval
    /// </summary>
    public static string Calibration_CalibrationInterval { get { return GetString(217); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_1Day
    /// </summary>
    public static string Calibration_1Day { get { return GetString(218); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_Days
    /// </summary>
    public static string Calibration_Days { get { return GetString(219); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_1Hour
    /// </summary>
    public static string Calibration_1Hour { get { return GetString(71); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_Hours
    /// </summary>
    public static string Calibration_Hours { get { return GetString(221); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_NextCalibrationDate
    /// </summary>
    public static string Calibration_NextCalibrationDate { get { return GetString(222); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Time for Calibration_NextCalibrationTime
    /// </summary>
    public static string Calibration_NextCalibrationTime { get { return GetString(471); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_CheckCalibrationDots
    /// </summary>
    public static string Calibration_CheckCalibrationDots { get { return GetString(223); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_CalibrationHistoryDots
    /// </summary>
    public static string Calibration_CalibrationHistoryDots { get { return GetString(224); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_CalibrateSensor
    /// </summary>
    public static string Calibration_CalibrateSensor { get { return GetString(225); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_CalibrateSensorU
    /// </summary>
    public static string Calibration_CalibrateSensorU { get { return GetString(225).ToUpper(); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_StartCalibrationDots
    /// </summary>
    public static string Calibration_StartCalibrationDots { get { return GetString(226); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_Factory
    /// </summary>
    public static string Calibration_Factory { get { return GetString(227); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_ThisSensorNotUserAdjustable
    /// </summary>
    public static string Calibration_ThisSensorNotUserAdjustable { get { return GetString(228); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Linked_Calibration_and_Logs for Calibration_CalibrationHistory
    /// </summary>
    public static string Calibration_CalibrationHistory { get { return GetString(229); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_AllSensors
    /// </summary>
    public static string Calibration_AllSensors { get { return GetString(230); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_Event
    /// </summary>
    public static string Calibration_Event { get { return GetString(231); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_Type
    /// </summary>
    public static string Calibration_Type { get { return GetString(232); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_Results
    /// </summary>
    public static string Calibration_Results { get { return GetString(233); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_Notes
    /// </summary>
    public static string Calibration_Notes { get { return GetString(234); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_Check
    /// </summary>
    public static string Calibration_Check { get { return GetString(235); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_Slope
    /// </summary>
    public static string Calibration_Slope { get { return GetString(236); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_Offset
    /// </summary>
    public static string Calibration_Offset { get { return GetString(237); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_Failed
    /// </summary>
    public static string Calibration_Failed { get { return GetString(238); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_OutsideBounds
    /// </summary>
    public static string Calibration_OutsideBounds { get { return GetString(239); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_SensorCalibration
    /// </summary>
    public static string Calibration_SensorCalibration { get { return GetString(240); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_SensorCalibrationU
    /// </summary>
    public static string Calibration_SensorCalibrationU { get { return GetString(240).ToUpper(); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_SaveCalibration
    /// </summary>
    public static string Calibration_SaveCalibration { get { return GetString(241); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_Standard
    /// </summary>
    public static string Calibration_Standard { get { return GetString(242); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_Measurements
    /// </summary>
    public static string Calibration_Measurements { get { return GetString(243); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_MeasurementsU
    /// </summary>
    public static string Calibration_MeasurementsU { get { return GetString(243).ToUpper(); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_Point
    /// </summary>
    public static string Calibration_Point { get { return GetString(244); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_Standards
    /// </summary>
    public static string Calibration_Standards { get { return GetString(245); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_Measured
    /// </summary>
    public static string Calibration_Measured { get { return GetString(246); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_Instructions
    /// </summary>
    public static string Calibration_Instructions { get { return GetString(247); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_InstructionsU
    /// </summary>
    public static string Calibration_InstructionsU { get { return GetString(247).ToUpper(); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_Next
    /// </summary>
    public static string Calibration_Next { get { return GetString(248); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_Back
    /// </summary>
    public static string Calibration_Back { get { return GetString(249); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_DiagnosticResults
    /// </summary>
    public static string Calibration_DiagnosticResults { get { return GetString(534); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_SensorsU
    /// </summary>
    public static string Calibration_SensorsU { get { return GetString(6).ToUpper(); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_StabilizingDots for Calibration_StabilizingDots
    /// </summary>
    public static string Calibration_StabilizingDots { get { return GetString(250); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_Stable
    /// </summary>
    public static string Calibration_Stable { get { return GetString(251); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_ReadingCanBeCaptured
    /// </summary>
    public static string Calibration_ReadingCanBeCaptured { get { return GetString(252); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_CaptureReading
    /// </summary>
    public static string Calibration_CaptureReading { get { return GetString(253); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_CalibrationComplete
    /// </summary>
    public static string Calibration_CalibrationComplete { get { return GetString(254); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_NextCalibration
    /// </summary>
    public static string Calibration_NextCalibration { get { return GetString(222); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_LogNote
    /// </summary>
    public static string Calibration_LogNote { get { return GetString(256); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_CalibrationFailed
    /// </summary>
    public static string Calibration_CalibrationFailed { get { return GetString(257); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_TryAgain
    /// </summary>
    public static string Calibration_TryAgain { get { return GetString(258); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_ReadingCouldNotStabilize
    /// </summary>
    public static string Calibration_ReadingCouldNotStabilize { get { return GetString(259); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_EndCalibration
    /// </summary>
    public static string Calibration_EndCalibration { get { return GetString(260); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_ThisWillCancelCalibration
    /// </summary>
    public static string Calibration_ThisWillCancelCalibration { get { return GetString(261); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_CheckCalibration
    /// </summary>
    public static string Calibration_CheckCalibration { get { return GetString(262); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_CheckCalibrationU
    /// </summary>
    public static string Calibration_CheckCalibrationU { get { return GetString(262).ToUpper(); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_FillTheCalibrationCup
    /// </summary>
    public static string Calibration_FillTheCalibrationCup { get { return GetString(263); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_CheckComplete
    /// </summary>
    public static string Calibration_CheckComplete { get { return GetString(264); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_Difference
    /// </summary>
    public static string Calibration_Difference { get { return GetString(265); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_CheckFailed
    /// </summary>
    public static string Calibration_CheckFailed { get { return GetString(266); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_CalibrationDate
    /// </summary>
    public static string Calibration_CalibrationDate { get { return GetString(267); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_Calibration
    /// </summary>
    public static string Calibration_Calibration { get { return GetString(5); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_CalibrationU
    /// </summary>
    public static string Calibration_CalibrationU { get { return GetString(5).ToUpper(); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_CalibrationMode
    /// </summary>
    public static string Calibration_CalibrationMode { get { return GetString(455); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_Export
    /// </summary>
    public static string Calibration_Export { get { return GetString(20); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_ExternalDependencies
    /// </summary>
    public static string Calibration_ExternalDependencies { get { return GetString(437); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_ExternalDependenciesU
    /// </summary>
    public static string Calibration_ExternalDependenciesU { get { return GetString(437).ToUpper(); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_RecalibrateNow
    /// </summary>
    public static string Calibration_RecalibrateNow { get { return GetString(504); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_ExtendCalibrationDate
    /// </summary>
    public static string Calibration_ExtendCalibrationDate { get { return GetString(751); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_KeepCalibrationDate
    /// </summary>
    public static string Calibration_KeepCalibrationDate { get { return GetString(752); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_FailureRestartStatement
    /// </summary>
    public static string Calibration_FailureRestartStatement { get { return GetString(528); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_RequiresResetToContinue
    /// </summary>
    public static string Calibration_RequiresResetToContinue { get { return GetString(529); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_PassCode
    /// </summary>
    public static string Calibration_PassCode { get { return GetString(532); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration_View for Calibration_FailCode
    /// </summary>
    public static string Calibration_FailCode { get { return GetString(533); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Seconds for Common_Seconds
    /// </summary>
    public static string Common_Seconds { get { return GetString(392); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Sensor for Common_Sensor
    /// </summary>
    public static string Common_Sensor { get { return GetString(268); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Redo for Common_Redo
    /// </summary>
    public static string Common_Redo { get { return GetString(269); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Done for Common_Done
    /// </summary>
    public static string Common_Done { get { return GetString(270); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Hours for Common_Hours
    /// </summary>
    public static string Common_Hours { get { return GetString(271); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Days for Common_Days
    /// </summary>
    public static string Common_Days { get { return GetString(272); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Sensors_View for Sensors_Maintenance
    /// </summary>
    public static string Sensors_Maintenance { get { return GetString(273); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Sensors_View for Sensors_MaintenanceU
    /// </summary>
    public static string Sensors_MaintenanceU { get { return GetString(273).ToUpper(); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Sensors_View for Sensors_Properties
    /// </summary>
    public static string Sensors_Properties { get { return GetString(274); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Sensors_View for Sensors_PropertiesU
    /// </summary>
    public static string Sensors_PropertiesU { get { return GetString(274).ToUpper(); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Sensors_View for Sensors_LastServiceDate
    /// </summary>
    public static string Sensors_LastServiceDate { get { return GetString(275); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Sensors_View for Sensors_MaintenanceInterval
    /// </summary>
    public static string Sensors_MaintenanceInterval { get { return GetString(276); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Sensors_View for Sensors_NextMaintenance
    /// </summary>
    public static string Sensors_NextMaintenance { get { return GetString(277); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Sensors_View for Sensors_MaintenanceIsNotScheduled
    /// </summary>
    public static string Sensors_MaintenanceIsNotScheduled { get { return GetString(755); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Sensors_View for Sensors_Manufacturer
    /// </summary>
    public static string Sensors_Manufacturer { get { return GetString(278); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Sensors_View for Sensors_Model
    /// </summary>
    public static string Sensors_Model { get { return GetString(279); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Sensors_View for Sensors_SerialNumber
    /// </summary>
    public static string Sensors_SerialNumber { get { return GetString(148); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Sensors_View for Sensors_Firmware
    /// </summary>
    public static string Sensors_Firmware { get { return GetString(284); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Sensors_View for Sensors_Software
    /// </summary>
    public static string Sensors_Software { get { return GetString(281); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Sensors_View for Sensors_ManufactureDate
    /// </summary>
    public static string Sensors_ManufactureDate { get { return GetString(282); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_General
    /// </summary>
    public static string Settings_General { get { return GetString(283); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_Firmware
    /// </summary>
    public static string Settings_Firmware { get { return GetString(284); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_Security
    /// </summary>
    public static string Settings_Security { get { return GetString(285); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_DeviceName
    /// </summary>
    public static string Settings_DeviceName
    {
      get
      {
        // With no connected device the label is empty. No lookup is made and no device fields are
        // read.
        if (GlobalSettings.Instance.IsCurrentDevice)
        {
          // The device type's ToString() name goes straight into the label. It is not translated
          // through the string tables.
          String type = GlobalSettings.Instance.CurrentDevice.DeviceType.ToString();
          // Entry 286 is used as a format string, so its text must have a {0} placeholder for the
          // device type. A stray brace in the translated text makes string.Format throw, and
          // GetString does not catch that.
          return string.Format(GetString(286), type);
        }
        else
          return "";
      }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_DeviceNameU
    /// </summary>
    public static string Settings_DeviceNameU
    {
      get
      {
        if (GlobalSettings.Instance.IsCurrentDevice)
        {
          String type = GlobalSettings.Instance.CurrentDevice.DeviceType.ToString();
          // Upper-cases the text after formatting, so the inserted device type name is upper-cased
          // too.
          return string.Format(GetString(286), type).ToUpper();
        }
        else
          return "";
      }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_Sounds
    /// </summary>
    public static string Settings_Sounds { get { return GetString(287); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_SoundsU
    /// </summary>
    public static string Settings_SoundsU { get { return GetString(287).ToUpper(); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_ReadingsStable
    /// </summary>
    public static string Settings_ReadingsStable { get { return GetString(288); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_DeviceDateTime
    /// </summary>
    public static string Settings_DeviceDateTime
    {
      get
      {
        // Returns empty when no device is current, like Settings_DeviceName.
        if (GlobalSettings.Instance.IsCurrentDevice)
        {
          String type = GlobalSettings.Instance.CurrentDevice.DeviceType.ToString();
          // Entry 289 must hold the {0} placeholder for the device type. A translated text with
          // unmatched braces throws a FormatException from this getter.
          return string.Format(GetString(289), type);
        }
        else
          return "";
      }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_DeviceDateTimeU
    /// </summary>
    public static string Settings_DeviceDateTimeU
    {
      get
      {
        if (GlobalSettings.Instance.IsCurrentDevice)
        {
          String type = GlobalSettings.Instance.CurrentDevice.DeviceType.ToString();
          // The case conversion runs on the whole formatted string, including the device type
          // name.
          return string.Format(GetString(289), type).ToUpper();
        }
        else
          return "";
      }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_SyncPC
    /// </summary>
    public static string Settings_SyncPC { get { return GetString(290); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_Brush
    /// </summary>
    public static string Settings_Brush { get { return GetString(291); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_BrushU
    /// </summary>
    public static string Settings_BrushU { get { return GetString(291).ToUpper(); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_Frequency
    /// </summary>
    public static string Settings_Frequency { get { return GetString(292); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_TestBrushDots
    /// </summary>
    public static string Settings_TestBrushDots { get { return GetString(293); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Years for Common_Years
    /// </summary>
    public static string Common_Years { get { return GetString(294); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Year for Common_Year (singular!)
    /// </summary>
    public static string Common_Year { get { return GetString(295); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Month for Common_Month (singular!)
    /// </summary>
    public static string Common_Month { get { return GetString(296); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Months for Common_Months (plural!)
    /// </summary>
    public static string Common_Months { get { return GetString(297); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Day for Common_Day (singular!)
    /// </summary>
    public static string Common_Day { get { return GetString(298); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_ServiceDate
    /// </summary>
    public static string Settings_ServiceDate { get { return GetString(299); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_Modbus
    /// </summary>
    public static string Settings_Modbus { get { return GetString(300); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Look_For_Updates for Look_For_Updates
    /// </summary>
    public static string Look_For_Updates { get { return GetString(702); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Look_For_Updates for System_Updates_Available
    /// </summary>
    public static string System_Updates_Available { get { return GetString(703); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Look_For_Updates for File_Update_Site_Not_Found
    /// </summary>
    public static string File_Update_Site_Not_Found { get { return GetString(704); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_UpdateAvailable
    /// </summary>
    public static string Settings_UpdateAvailable { get { return GetString(302); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_Position
    /// </summary>
    public static string Settings_Position { get { return GetString(303); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_Driver
    /// </summary>
    public static string Settings_Driver { get { return GetString(304); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_Version
    /// </summary>
    public static string Settings_Version { get { return GetString(305); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_UpdateFirmwareDots
    /// </summary>
    public static string Settings_UpdateFirmwareDots { get { return GetString(306); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_RevertFirmware
    /// </summary>
    public static string Settings_RevertFirmware { get { return GetString(307); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_RestoreFirmware
    /// </summary>
    public static string Settings_RestoreFirmware { get { return GetString(308); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_ProtectedFeatures
    /// </summary>
    public static string Settings_ProtectedFeatures { get { return GetString(309); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_LogFileEdit
    /// </summary>
    public static string Settings_LogFileEdit { get { return GetString(310); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_CalibrationIntervals
    /// </summary>
    public static string Settings_CalibrationIntervals { get { return GetString(311); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_SensorCalibration
    /// </summary>
    public static string Settings_SensorCalibration
    {
      get { return GetString(680); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_DeleteLogFiles
    /// </summary>
    public static string Settings_DeleteLogFiles
    {
      get { return GetString(705); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Common_DeleteLogFiles
    /// </summary>
    public static string Common_DeleteLogFiles
    {
      get { return GetString(705); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_SensorReset
    /// </summary>
    public static string Settings_SensorReset
    {
      get { return GetString(706); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_SensorSettings
    /// </summary>
    public static string Settings_SensorSettings
    {
      get { return GetString(707); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_StabilityCheck
    /// </summary>
    public static string Settings_StabilityCheck { get { return GetString(416); } }

    /// <summary>
    /// Gets the fixed text for Settings_CheckForUpdates
    /// </summary>
    public static string Settings_CheckForUpdates { get { return "Check for Updates"; } }



    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_StabilityCriteria
    /// </summary>
    public static string Settings_StabilityCriteria { get { return GetString(312); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_CalibrationType
    /// </summary>
    public static string Settings_CalibrationType { get { return GetString(215); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_FirmwareUpdate
    /// </summary>
    public static string Settings_FirmwareUpdate { get { return GetString(314); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_MeasurementType
    /// </summary>
    public static string Settings_MeasurementType { get { return GetString(315); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_MaintenanceIntervals
    /// </summary>
    public static string Settings_MaintenanceIntervals { get { return GetString(316); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << CommunicationModule_View for Settings_CommunicationModuleSettings
    /// </summary>
    public static string Settings_CommunicationModuleSettings { get { return GetString(317); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_EnterPassword
    /// </summary>
    public static string Settings_EnterPassword { get { return GetString(318); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_EnterPasswordMsg
    /// </summary>
    public static string Settings_EnterPasswordMsg { get { return GetString(319); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_Password
    /// </summary>
    public static string Settings_Password { get { return GetString(320); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_ReEnterPassword
    /// </summary>
    public static string Settings_ReEnterPassword { get { return GetString(509); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Enter for Common_Enter
    /// </summary>
    public static string Common_Enter { get { return GetString(321); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_ChangePasswordDots
    /// </summary>
    public static string Settings_ChangePasswordDots { get { return GetString(322); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_SecuritySettings
    /// </summary>
    public static string Settings_SecuritySettings { get { return GetString(323); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_ChangePassword
    /// </summary>
    public static string Settings_ChangePassword { get { return GetString(324); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_CreatePassword
    /// </summary>
    public static string Settings_CreatePassword { get { return GetString(510); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_NewPassword
    /// </summary>
    public static string Settings_NewPassword { get { return GetString(325); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_ConfirmNewPassword
    /// </summary>
    public static string Settings_ConfirmNewPassword { get { return GetString(326); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_PasswordChanged
    /// </summary>
    public static string Settings_PasswordChanged { get { return GetString(327); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_NewPasswordMsg
    /// </summary>
    public static string Settings_NewPasswordMsg { get { return GetString(328); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Settings_View for Settings_PasswordsDoNotMatch
    /// </summary>
    public static string Settings_PasswordsDoNotMatch { get { return GetString(329); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Hour for Common_Hour (singular!)
    /// </summary>
    public static string Common_Hour { get { return GetString(330); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << UpdateFirmware_View for UpdateFirmware_UpdateFirmware
    /// </summary>
    public static string UpdateFirmware_UpdateFirmware { get { return GetString(331); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << UpdateFirmware_View for UpdateFirmware_CheckingForUpdatesDots
    /// </summary>
    public static string UpdateFirmware_CheckingForUpdatesDots { get { return GetString(332); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << UpdateFirmware_View for UpdateFirmware_TakeAFewMinutes
    /// </summary>
    public static string UpdateFirmware_TakeAFewMinutes { get { return GetString(333); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << UpdateFirmware_View for UpdateFirmware_UpdatesFound
    /// </summary>
    public static string UpdateFirmware_UpdatesFound { get { return GetString(334); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << UpdateFirmware_View for UpdateFirmware_1UpdateFound
    /// </summary>
    public static string UpdateFirmware_1UpdateFound { get { return GetString(335); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << UpdateFirmware_View for UpdateFirmware_InstallSelected
    /// </summary>
    public static string UpdateFirmware_InstallSelected { get { return GetString(336); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << UpdateFirmware_View for UpdateFirmware_Install
    /// </summary>
    public static string UpdateFirmware_Install { get { return GetString(478); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << UpdateFirmware_View for UpdateFirmware_Browse
    /// </summary>
    public static string UpdateFirmware_Browse { get { return GetString(479); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << UpdateFirmware_View for UpdateFirmware_FirmwareFiles
    /// </summary>
    public static string UpdateFirmware_FirmwareFiles { get { return GetString(480); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << UpdateFirmware_View for UpdateFirmware_FileDriver
    /// </summary>
    public static string UpdateFirmware_FileDriver { get { return GetString(481); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << UpdateFirmware_View for UpdateFirmware_Invalid
    /// </summary>
    public static string UpdateFirmware_Invalid { get { return GetString(482); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << UpdateFirmware_View for UpdateFirmware_BootloaderMode
    /// </summary>
    public static string UpdateFirmware_BootloaderMode { get { return GetString(483); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << UpdateFirmware_View for Common_Unknown
    /// </summary>
    public static string Common_Unknown { get { return GetString(484); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << UpdateFirmware_View for Common_UnknownDevice
    /// </summary>
    public static string Common_UnknownDevice { get { return GetString(485); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << UpdateFirmware_View for UpdateFirmware_DownloadingUpdatesDots
    /// </summary>
    public static string UpdateFirmware_DownloadingUpdatesDots { get { return GetString(337); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << UpdateFirmware_View for UpdateFirmware_UpdateXOfY
    /// </summary>
    public static string UpdateFirmware_UpdateXOfY { get { return GetString(338); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << UpdateFirmware_View for UpdateFirmware_InstallingFirmwareDots
    /// </summary>
    public static string UpdateFirmware_InstallingFirmwareDots { get { return GetString(339); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << UpdateFirmware_View for UpdateFirmware_UpdateComplete
    /// </summary>
    public static string UpdateFirmware_UpdateComplete { get { return GetString(340); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << UpdateFirmware_View for UpdateFirmware_InstallationFailed
    /// </summary>
    public static string UpdateFirmware_InstallationFailed { get { return GetString(341); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << UpdateFirmware_View for UpdateFirmware_SondCouldNotComplete
    /// </summary>
    public static string UpdateFirmware_SondCouldNotComplete { get { return GetString(342); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << UpdateFirmware_View for UpdateFirmware_1UpdateRemaining
    /// </summary>
    public static string UpdateFirmware_1UpdateRemaining { get { return GetString(343); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << UpdateFirmware_View for UpdateFirmware_XUpdatesRemaining
    /// </summary>
    public static string UpdateFirmware_XUpdatesRemaining { get { return GetString(344); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << UpdateFirmware_View for UpdateFirmware_Continue
    /// </summary>
    public static string Common_Continue { get { return GetString(345); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << UpdateFirmware_View for UpdateFirmware_XCouldNotComplete
    /// </summary>
    public static string UpdateFirmware_XCouldNotComplete { get { return GetString(346); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << UpdateFirmware_View for UpdateFirmware_UnableToDownloadUpdates
    /// </summary>
    public static string UpdateFirmware_UnableToDownloadUpdates { get { return GetString(347); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Security_Settings_View for SecuritySettings_InvalidPassword
    /// </summary>
    public static string SecuritySettings_InvalidPassword { get { return GetString(348); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Surveyor_View for Surveyor_DisplayedLanguage
    /// </summary>
    public static string Surveyor_DisplayedLanguage { get { return GetString(349); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Surveyor_View for Surveyor_SupportsEnglishPlus
    /// </summary>
    public static string Surveyor_SupportsEnglishPlus { get { return GetString(350); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Surveyor_View for Surveyor_LanguageU
    /// </summary>
    public static string Surveyor_LanguageU { get { return GetString(118).ToUpper(); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Surveyor_View for Surveyor_FirmwareU
    /// </summary>
    public static string Surveyor_FirmwareU { get { return GetString(284).ToUpper(); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Surveyor_View for Surveyor_ButtonPress
    /// </summary>
    public static string Surveyor_ButtonPress { get { return GetString(351); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_ConnectDisconnect for Surveyor_ConnectDisconnect
    /// </summary>
    public static string Surveyor_ConnectDisconnect { get { return GetString(352); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_Realtime
    /// </summary>
    public static string Monitoring_Realtime { get { return GetString(62); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_DepthProfile
    /// </summary>
    public static string Monitoring_DepthProfile { get { return GetString(63); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_5s
    /// </summary>
    public static string Monitoring_5s { get { return GetString(65); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_30s
    /// </summary>
    public static string Monitoring_30s { get { return GetString(66); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_1m
    /// </summary>
    public static string Monitoring_1m { get { return GetString(67); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_5m
    /// </summary>
    public static string Monitoring_5m { get { return GetString(68); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_10m
    /// </summary>
    public static string Monitoring_10m { get { return GetString(69); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_30m
    /// </summary>
    public static string Monitoring_30m { get { return GetString(70); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_1h
    /// </summary>
    public static string Monitoring_1h { get { return GetString(71); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_DataCapture
    /// </summary>
    public static string Monitoring_DataCapture { get { return GetString(353); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_DataCaptureU
    /// </summary>
    public static string Monitoring_DataCaptureU { get { return GetString(353).ToUpper(); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_UseStabilityCheck
    /// </summary>
    public static string Monitoring_UseStabilityCheck { get { return GetString(354); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_EditCriteriaDots
    /// </summary>
    public static string Monitoring_EditCriteriaDots { get { return GetString(355); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_AutoCapture
    /// </summary>
    public static string Monitoring_AutoCapture { get { return GetString(356); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_Start
    /// </summary>
    public static string Monitoring_Start { get { return GetString(357); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_Stop
    /// </summary>
    public static string Monitoring_Stop { get { return GetString(358); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_NoDataCaptured
    /// </summary>
    public static string Monitoring_NoDataCaptured { get { return GetString(359); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_XMeasurements
    /// </summary>
    public static string Monitoring_XMeasurements { get { return GetString(360); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_1Measurement
    /// </summary>
    public static string Monitoring_1Measurement { get { return GetString(361); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_XAvailable
    /// </summary>
    public static string Monitoring_XAvailable { get { return GetString(362); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_ClearAll
    /// </summary>
    public static string Monitoring_ClearAll { get { return GetString(363); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_AddToLog
    /// </summary>
    public static string Monitoring_AddToLog { get { return GetString(364); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_DisplayConfiguration
    /// </summary>
    public static string Monitoring_DisplayConfiguration { get { return GetString(365); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_UpdateInterval
    /// </summary>
    public static string Monitoring_UpdateInterval { get { return GetString(366); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_SelectAll
    /// </summary>
    public static string Monitoring_SelectAll { get { return GetString(367); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_Xpt
    /// </summary>
    public static string Monitoring_Xpt { get { return GetString(368); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_Unstable
    /// </summary>
    public static string Monitoring_Unstable { get { return GetString(369); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_UnsavedData
    /// </summary>
    public static string Monitoring_UnsavedData { get { return GetString(370); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_ClearAllCapturedData
    /// </summary>
    public static string Monitoring_ClearAllCapturedData { get { return GetString(371); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_AllUnsavedDataWillBeLost
    /// </summary>
    public static string Monitoring_AllUnsavedDataWillBeLost { get { return GetString(372); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_SaveIn
    /// </summary>
    public static string Monitoring_SaveIn { get { return GetString(373); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_SaveToFile
    /// </summary>
    public static string Monitoring_SaveToFile { get { return GetString(374); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_SaveAsDots
    /// </summary>
    public static string Monitoring_SaveAsDots { get { return GetString(375); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_ViewLogFileDots
    /// </summary>
    public static string Monitoring_ViewLogFileDots { get { return GetString(376); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_ProfileSettings
    /// </summary>
    public static string Monitoring_ProfileSettings { get { return GetString(377); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_ProfileSettingsU
    /// </summary>
    public static string Monitoring_ProfileSettingsU { get { return GetString(377).ToUpper(); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_DepthIncrement
    /// </summary>
    public static string Monitoring_DepthIncrement { get { return GetString(378); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_ft
    /// </summary>
    public static string Monitoring_ft { get { return GetString(379); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_m
    /// </summary>
    public static string Monitoring_m { get { return GetString(380); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_MeasurementsPerDepth
    /// </summary>
    public static string Monitoring_MeasurementsPerDepth { get { return GetString(381); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_Direction
    /// </summary>
    public static string Monitoring_Direction { get { return GetString(382); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_TopToBottom
    /// </summary>
    public static string Monitoring_TopToBottom { get { return GetString(383); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_BottomToTop
    /// </summary>
    public static string Monitoring_BottomToTop { get { return GetString(384); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_CaptureMode
    /// </summary>
    public static string Monitoring_CaptureMode { get { return GetString(385); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_StartMonitoring
    /// </summary>
    public static string Monitoring_StartMonitoring { get { return GetString(386); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_LowerTheSonde
    /// </summary>
    public static string Monitoring_LowerTheSonde { get { return GetString(387); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_RaiseTheSonde
    /// </summary>
    public static string Monitoring_RaiseTheSonde { get { return GetString(388); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_SavingMeasurementDots
    /// </summary>
    public static string Monitoring_SavingMeasurementDots { get { return GetString(389); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_ManualCapture
    /// </summary>
    public static string Monitoring_ManualCapture { get { return GetString(390); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Seconds for Monitoring_Sec
    /// </summary>
    public static string Monitoring_Sec { get { return GetString(392); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_SaveDots
    /// </summary>
    public static string Monitoring_SaveDots { get { return GetString(393); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_Log
    /// </summary>
    public static string Monitoring_Log { get { return GetString(394); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_NewUserDots
    /// </summary>
    public static string Monitoring_NewUserDots { get { return GetString(395); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_NewOfficeDots
    /// </summary>
    public static string Monitoring_NewOfficeDots { get { return GetString(396); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_NewLocationDots
    /// </summary>
    public static string Monitoring_NewLocationDots { get { return GetString(397); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_Depth
    /// </summary>
    public static string Monitoring_Depth { get { return GetString(398); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_NewLogDots
    /// </summary>
    public static string Monitoring_NewLogDots { get { return GetString(399); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_NewProfileDots
    /// </summary>
    public static string Monitoring_NewProfileDots { get { return GetString(500); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_NewTemplate
    /// </summary>
    public static string Monitoring_NewTemplate { get { return GetString(400); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_EditTemplate
    /// </summary>
    public static string Monitoring_EditTemplate { get { return GetString(401); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_RaiseOrLower
    /// </summary>
    public static string Monitoring_RaiseOrLower { get { return GetString(444); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_BottomMeasurement
    /// </summary>
    public static string Monitoring_BottomMeasurement { get { return GetString(445); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_SurfaceMeasurement
    /// </summary>
    public static string Monitoring_SurfaceMeasurement { get { return GetString(446); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_DepthProfileDisabled
    /// </summary>
    public static string Monitoring_DepthProfileDisabled { get { return GetString(447); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Monitoring_View for Monitoring_DepthProfileCompleted
    /// </summary>
    public static string Monitoring_DepthProfileCompleted { get { return GetString(448); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile for LogFile_BackToSonde
    /// </summary>
    public static string LogFile_BackToSonde { get { return GetString(402); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Transfer for Common_Transfer
    /// </summary>
    public static string Common_Transfer { get { return GetString(405); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Transfer for Common_TransferDots
    /// </summary>
    public static string Common_TransferDots { get { return GetString(406); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << StabilityCheck for StabilityCheck_MaxDelta
    /// </summary>
    public static string StabilityCheck_MaxDelta { get { return GetString(408); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << StabilityCheck for StabilityCheck_Samples
    /// </summary>
    public static string StabilityCheck_Samples { get { return GetString(409); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << StabilityCheck for StabilityCheck_Criteria
    /// </summary>
    public static string StabilityCheck_Criteria { get { return GetString(410); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << StabilityCheck for StabilityCheck_MaximumDelta
    /// </summary>
    public static string StabilityCheck_MaximumDelta { get { return GetString(411); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << StabilityCheck for StabilityCheck_NumberOfSamples
    /// </summary>
    public static string StabilityCheck_NumberOfSamples { get { return GetString(412); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << StabilityCheck for StabilityCheck_Seconds
    /// </summary>
    public static string StabilityCheck_Seconds { get { return GetString(392); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << StabilityCheck for StabilityCheck_ParameterNotPresent
    /// </summary>
    public static string StabilityCheck_ParameterNotPresent { get { return GetString(413); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << StabilityCheck for StabilityCheck_CriteriaNotApplied
    /// </summary>
    public static string StabilityCheck_CriteriaNotApplied { get { return GetString(414); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << StabilityCheck for StabilityCheck_DeltaTargetDepth
    /// </summary>
    public static string StabilityCheck_DeltaTargetDepth { get { return GetString(415); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << StabilityCheck for StabilityCheck_StabilityCheck
    /// </summary>
    public static string StabilityCheck_StabilityCheck { get { return GetString(416); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Enter_Password for EnterPassword_ProtectedFeature
    /// </summary>
    public static string EnterPassword_ProtectedFeature { get { return GetString(417); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Enter_Password for EnterPassword_PleaseEnterPassword
    /// </summary>
    public static string EnterPassword_PleaseEnterPasswordToContinue { get { return GetString(418); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Enter_Password for EnterPassword_PleaseEnterPassword
    /// </summary>
    public static string EnterPassword_PleaseEnterPassword { get { return GetString(418); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Security_Settings for SecuritySettings_LogoutSuccessful
    /// </summary>
    public static string SecuritySettings_LogoutSuccessful { get { return GetString(507); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Security_Settings for SecuritySettings_YouWereLoggedOut
    /// </summary>
    public static string SecuritySettings_YouWereLoggedOut { get { return GetString(508); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Security for Common_Login
    /// </summary>
    public static string Common_Login { get { return GetString(419); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Security for Common_Logout
    /// </summary>
    public static string Common_Logout { get { return GetString(505); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << CommModule for CommModule_CommunicationModule
    /// </summary>
    public static string CommModule_CommunicationModule { get { return GetString(317); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << CommModule for CommModule_Address
    /// </summary>
    public static string CommModule_Address { get { return GetString(16); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << CommModule for CommModule_Delay
    /// </summary>
    public static string CommModule_Delay { get { return GetString(422); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Security for Common_ApplicationAlreadyRunning
    /// </summary>
    public static string Common_ApplicationAlreadyRunning { get { return GetString(463); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << CommModule for CommModule_NoSettingsToConfigure
    /// </summary>
    public static string CommModule_NoSettingsToConfigure { get { return GetString(516); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << CommModule for CommModule_YouMustEnterAValue
    /// </summary>
    public static string CommModule_YouMustEnterAValue { get { return GetString(517); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << CommModule for CommModule_IllegalCharacters
    /// </summary>
    public static string CommModule_IllegalCharacters { get { return GetString(518); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << CommModule for CommModule_PleaseEnterAValueBetween
    /// </summary>
    public static string CommModule_PleaseEnterAValueBetween { get { return GetString(519); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile for LogFile_ParameterOrder
    /// </summary>
    public static string LogFile_ParameterOrder { get { return GetString(85); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << CommModule for CommModule_Communications
    /// </summary>
    public static string CommModule_Communications { get { return GetString(424); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << CommModule for CommModule_CommunicationsU
    /// </summary>
    public static string CommModule_CommunicationsU { get { return GetString(424).ToUpper(); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << CommModule for CommModule_AddParameters
    /// </summary>
    public static string CommModule_AddParameters { get { return GetString(425); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << CommModule for CommModule_AddParameter
    /// </summary>
    public static string CommModule_AddParameter { get { return GetString(521); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << CommModule for CommModule_Firmware
    /// </summary>
    public static string CommModule_Firmware { get { return GetString(284); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Code for StatusCode_ParameterReadingUnstable
    /// </summary>
    public static string StatusCode_ParameterReadingUnstable { get { return GetString(426); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Code for StatusCode_DependencyDefaultWarning
    /// </summary>
    public static string StatusCode_DependencyDefaultWarning { get { return GetString(427); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Code for StatusCode_ParameterDefaultWarning
    /// </summary>
    public static string StatusCode_ParameterDefaultWarning { get { return GetString(428); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Code for StatusCode_CalibrationWarning
    /// </summary>
    public static string StatusCode_CalibrationWarning { get { return GetString(429); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Code for StatusCode_MaintenanceWarning
    /// </summary>
    public static string StatusCode_MaintenanceWarning { get { return GetString(430); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Code for StatusCode_RangeError
    /// </summary>
    public static string StatusCode_RangeError { get { return GetString(431); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Code for StatusCode_HardwareDeviceFault
    /// </summary>
    public static string StatusCode_HardwareDeviceFault { get { return GetString(493); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Code for ConnectingToDevice_ConnectingTo
    /// </summary>
    public static string ConnectingToDevice_ConnectingTo { get { return GetString(494); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Code for StatusCode_HardwareError
    /// </summary>
    public static string StatusCode_HardwareError { get { return GetString(428); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Status_Code for StatusCode_StatusKey
    /// </summary>
    public static string StatusCode_StatusKey { get { return GetString(393); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Enable_Disable for Common_Disabled
    /// </summary>
    public static string Common_Disabled { get { return GetString(454); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Enable_Disable for Common_Enabled
    /// </summary>
    public static string Common_Enabled { get { return GetString(469); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Win7FileOpen for FileOpen_LookIn
    /// </summary>
    public static string FileOpen_LookIn { get { return GetString(464); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Win7FileOpen for FileOpen_Open
    /// </summary>
    public static string FileOpen_Open { get { return GetString(465); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Device_Settings for Import of command filename
    /// </summary>
    public static string FileOpen_Import
    {
      // Entry 708 is used as the file dialog's import caption.
      get { return GetString(708); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Win7FileOpen for FileOpen_FileType
    /// </summary>
    public static string FileOpen_FileType { get { return GetString(81); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Main_Menu for FileSaveAs_SaveAs
    /// </summary>
    public static string FileSaveAs_SaveAs { get { return GetString(466); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Transfer for DisconnectConfirmation_DisconnectConfirmationMsg
    /// </summary>
    public static string DisconnectConfirmation_DisconnectConfirmationMsg { get { return GetString(474); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Closing_Confirmation for ClosingConfirmation_ClosingConfirmationMsg
    /// </summary>
    public static string ClosingConfirmation_ClosingConfirmationMsg { get { return GetString(498); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Exit_Confirmation for ExitConfirmation_ExitConfirmation
    /// </summary>
    public static string ExitConfirmation_ExitConfirmation { get { return GetString(499); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Transfer for DisconnectConfirmation_DisconnectConfirmation
    /// </summary>
    public static string DisconnectConfirmation_DisconnectConfirmation { get { return GetString(475); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Lost_Connection for LostConnectionDlg_LostConnection
    /// </summary>
    public static string LostConnectionDlg_LostConnection { get { return GetString(476); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Lost_Connection for LostConnectionDlg_LostConnectionAndSaveMessage
    /// </summary>
    public static string LostConnectionDlg_LostConnectionAndSaveMessage { get { return GetString(477); } }
    /// <summary>
    /// Gets the string: #ms << UI Strings << Lost_Connection for LostConnectionDlg_LostConnectionMessage
    /// </summary>
    public static string LostConnectionDlg_LostConnectionMessage { get { return GetString(511); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << AboutBox for AboutBox_2011GarlaviaCompany
    /// </summary>
    public static string AboutBox_2011GarlaviaCompany { get { return GetString(486); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << AboutBox for AboutBox_AllRightsReserved
    /// </summary>
    public static string AboutBox_AllRightsReserved { get { return GetString(487); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << AboutBox for AboutBox_AboutSelvenor
    /// </summary>
    public static string AboutBox_AboutSelvenor { get { return GetString(60); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Trasferring_LogFile for Common_TrasferringLogFile_OpenDots
    /// </summary>
    public static string Common_TrasferringLogFile_OpenDots { get { return GetString(61); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Trasferring_LogFile for Common_TrasferringLogFile
    /// </summary>
    public static string Common_TrasferringLogFile { get { return GetString(489); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Trasferring_LogFile for Common_TrasferringLogFileDots
    /// </summary>
    public static string Common_TrasferringLogFileDots { get { return GetString(490); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Common_Trasferring_LogFile for Common_TransferLogFile
    /// </summary>
    public static string Common_TransferLogFile { get { return GetString(640); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_SavesLogFileTT
    /// </summary>
    public static string Logging_SavesLogFileTT { get { return GetString(501); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_MissingLogFileNameTT
    /// </summary>
    public static string Logging_MissingLogFileNameTT { get { return GetString(502); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_PrimaryIntervalNot0TT
    /// </summary>
    public static string Logging_PrimaryIntervalNot0TT { get { return GetString(503); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Side_Bar for Battery_LinePower
    /// </summary>
    public static string Battery_LinePower { get { return GetString(512); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Caption of the Error window
    /// </summary>
    public static string ExceptionTitle_Error
    {
      // Caption for the error window. If the lookup fails the caption is empty rather than an
      // exception being raised.
      get { return GetString(709); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Caption of the Warning window
    /// </summary>
    public static string ExceptionTitle_Warning
    {
      get { return GetString(710); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Could not open log file
    /// </summary>
    public static string ExceptionWarning_CouldNotOpenLogFile
    {
      get { return GetString(711); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Could not open settings file
    /// </summary>
    public static string ExceptionWarning_CouldNotOpenSettingsFile
    {
      // This text is fixed in code and does not come from the configuration file, so it stays in
      // English whatever language is selected.
      get { return "Could not open settings file."; }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_SecondUnits
    /// </summary>
    public static string Logging_SecondUnits
    {
      get { return GetString(611); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_SecondsUnits
    /// </summary>
    public static string Logging_SecondsUnits
    {
      get { return GetString(392); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_MinuteUnits
    /// </summary>
    public static string Logging_MinuteUnits
    {
      get { return GetString(610); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_MinutesUnits
    /// </summary>
    public static string Logging_MinutesUnits
    {
      get { return GetString(560); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_HourUnits
    /// </summary>
    public static string Logging_HourUnits
    {
      get { return GetString(330); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Logging_HoursUnits
    /// </summary>
    public static string Logging_HoursUnits
    {
      get { return GetString(271); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration for Logging_ValidationLabel
    /// </summary>
    public static string Logging_ValidationLabel
    {
      get { return GetString(689); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Logging for Chosen_Firmware_File_Does_Not_Align_With_Sensor
    /// </summary>
    public static string Chosen_Firmware_File_Does_Not_Align_With_Sensor
    {
      get { return GetString(691); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration for ValidationFeedback_Standard
    /// </summary>
    public static string ValidationFeedback_Standard
    {
      get { return GetString(712); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration for ValidationFeedback_NaN
    /// </summary>
    public static string ValidationFeedback_NaN
    {
      get { return GetString(713); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration for FileAccess_FolderNotAvailable
    /// </summary>
    public static string FileAccess_FolderNotAvailable
    {
      get { return GetString(714); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration for GridColumnName_Notes
    /// </summary>
    public static string GridColumnName_Notes
    {
      // Shares ID 234 with Calibration_Notes, so the grid column header and the calibration label
      // always change together.
      get { return GetString(234); }
    }

    /// <summary>
    /// Gets a value that is generated anew on each call and matches no entered password
    /// </summary>
    public static string AllwaysWorkingPassword
    {
      get { return Guid.NewGuid().ToString("N").ToUpper(); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration for DeviceName_Unknown
    /// </summary>
    public static string DeviceName_Unknown { get { return GetString(484).ToLower(); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration for Parameter_NameUnknown
    /// </summary>
    public static string Parameter_NameUnknown { get { return GetString(484).ToLower(); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration for Parameter_UnitsUnknown
    /// </summary>
    public static string Parameter_UnitsUnknown { get { return GetString(484).ToLower(); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration for GraphYAxisLabel_Depth
    /// </summary>
    public static string GraphYAxisLabel_Depth { get { return GetString(398); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Main Window Title Text
    /// </summary>
    public static string MainWindowTitle { get { return GetString(450); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Log File Specification
    /// </summary>
    public static string FileAccess_LogFileSpecification { get { return GetString(715); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Log File Name missing
    /// </summary>
    public static string ValidateMessage_FileName { get { return GetString(502); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Primary Interval greater 0
    /// </summary>
    public static string ValidateMessage_PrimaryIntervalGreaterThanZero { get { return GetString(503); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Start Date is greater than End Date
    /// </summary>
    public static string ValidateMessage_StartDateEndDateRelation { get { return GetString(716); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Start Date is in the future
    /// </summary>
    public static string ValidateMessage_StartDateInFuture { get { return GetString(717); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Secondary Interval greater 0
    /// </summary>
    public static string ValidateMessage_SecondaryIntervalGreaterThanZero { get { return GetString(718); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Trigger Value1 is greater than Value2
    /// </summary>
    public static string ValidateMessage_TriggerValueRelation { get { return GetString(719); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Invalid time specification
    /// </summary>
    public static string ValidateMessage_InvalidStartTime { get { return GetString(736); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Invalid End Time
    /// </summary>
    public static string ValidateMessage_EndTime { get { return GetString(649); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Workspace modified
    /// </summary>
    public static string Workspace_DefaultDisplayName { get { return GetString(720); } }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Check Calibration
    /// </summary>
    public static string CalibrationCheck_InstructionTitle
    {
      // Same entry as Calibration_CheckCalibration (262). Changing it renames both the instruction
      // title and the check label.
      get { return GetString(262); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Fill calibration cup
    /// </summary>
    public static string CalibrationCheck_InstructionDetails
    {
      get { return GetString(749); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration Complete
    /// </summary>
    public static string CalibrationCheckComplete_InstructionTitle
    {
      // Same entry as Calibration_CheckComplete (264).
      get { return GetString(264); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration check result is good
    /// </summary>
    public static string CalibrationCheckComplete_InstructionDetails
    {
      get { return GetString(535); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << No Calibration Necessary
    /// </summary>
    public static string No_Calibration_Necessary
    {
      get { return GetString(530); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibration Necessary
    /// </summary>
    public static string Calibration_Necessary
    {
      get { return GetString(531); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Reset
    /// </summary>
    public static string Settings_Reset
    {
      get { return GetString(536); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Factory reset
    /// </summary>
    public static string Settings_Reset_FactoryReset
    {
      get { return GetString(537); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Confirmation
    /// </summary>
    public static string Settings_ResetConfirmationTitle
    {
      get { return GetString(538); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Factory reset info
    /// </summary>
    public static string Settigns_Reset_FactoryResetInfo
    {
      get { return GetString(539); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Factory reset confirmation
    /// </summary>
    public static string Settings_Reset_FactoryResetConfirmation
    {
      get { return GetString(540); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << LogFile_View for Common_DiagnosticCode
    /// </summary>
    public static string Common_DiagnosticCode
    {
      get { return GetString(585); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Device
    /// </summary>
    public static string Common_Device
    {
      get { return GetString(661); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Save_All_To_Clipboard
    /// </summary>
    public static string Save_All_To_Clipboard
    {
      get { return GetString(721); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Save_All_To_File
    /// </summary>
    public static string Save_All_To_File
    {
      get { return GetString(722); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Save_Selected_To_Clipboard
    /// </summary>
    public static string Save_Selected_To_Clipboard
    {
      get { return GetString(723); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Save_Selected_To_File
    /// </summary>
    public static string Save_Selected_To_File
    {
      get { return GetString(724); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Timezone change will not be reflected in log file times
    /// </summary>
    public static string TZ_Reflected_In_Times
    {
      get { return GetString(690); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << This operation requires firmware version error message
    /// </summary>
    public static string Device_Firmware_Needed
    {
      get { return GetString(679); }
    }

    /// <summary>
    /// Gets the string: Restart Required
    /// </summary>
    public static string Restart_Required
    {
      get
      {
        return GetString(725);
      }
    }

    /// <summary>
    /// Entry 726 sits right next to Restart_Required (725). Nothing here joins the two; any
    /// combining is left to the caller.
    /// </summary>
    public static string Restart_Required_for
    {
      get
      {
        return GetString(726);
      }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Communication Error
    /// </summary>
    public static string Communication_Error
    {
      get { return GetString(682); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Parse Response Error
    /// </summary>
    public static string Response_Parse_Error
    {
      get { return GetString(683); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Response Status Error
    /// </summary>
    public static string Response_Status_Error
    {
      get { return GetString(684); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << System Reset
    /// </summary>
    public static string Log_System_Reset
    {
      get { return GetString(685); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Service Completed
    /// </summary>
    public static string Log_Service_Done
    {
      get { return GetString(686); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Calibrated
    /// </summary>
    public static string Log_Calibration_Done
    {
      get { return GetString(688); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Power Failure
    /// </summary>
    public static string Log_Power_Fail
    {
      get { return GetString(687); }
    }
    /// <summary>
    /// Gets the string: #ms << UI Strings << Warning
    /// </summary>
    public static string Log_Interval_change
    {
      get { return GetString(765); }
    }
    
        /// <summary>
    /// Gets the string: #ms << UI Strings << Paused
    /// </summary>
    public static string Log_Paused
    {
      get { return GetString(764); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Software Compatibility Warning
    /// </summary>
    public static string Software_Compatibility_Warning
    {
      get { return GetString(729); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Is not compatible with the current software
    /// </summary>
    public static string Is_Not_Compatible_With_The_Current_Software
    {
      get { return GetString(730); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Feature is not supported by
    /// </summary>
    public static string Feature_Is_Not_Supported_by
    {
      get { return GetString(750); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Changing the language requires ALVOVIA to be restarted
    /// </summary>
    public static string Language_Restart_Messaage
    {
      get { return GetString(753); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Do you want to stop Calibration for
    /// </summary>
    public static string Stop_Calibration_Question
    {
      get { return GetString(754); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << .Zip
    /// </summary>
    public static string Zip_Offline_Firmware_Update
    {
      get { return GetString(768); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Zip Dots
    /// </summary>
    public static string Zip_Offline_Firmware_Update_Dots
    {
      get { return GetString(769); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Firmware Files Name
    /// </summary>
    public static string Zip_FirmwareFiles
    {
      get { return GetString(770); }
    }

    /// <summary>
    /// Gets the string: #ms << UI Strings << Warning
    /// </summary>
    public static string Logging_TimeMismatch
    {
      get { return GetString(771); }
    }
  }
}

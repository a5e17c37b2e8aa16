/*
 * Static helpers for the client UI: file-dialog filter strings and their indexes, conversion
 * between device seconds since 2000-01-01 and DateTime, a packed time-zone byte, line colors,
 * firmware revision parsing, file CRC, naming and appending, key-to-character mapping, printing,
 * and a reachability ping. The methods keep no state between calls. The two-argument GetLineColor
 * falls back to the palette overload, GetFWVersionFromFileName relies on IsNumeric, GetCharFromKey
 * uses the three user32 imports, and IsParamDepth checks against the two depth ids.
 */
using Garlavia.Sollerix.HEPI;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Common;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Resources;
using System.Windows.Shapes;
using System.Windows.Ink;
using System.Net.NetworkInformation;
using System.Windows.Input;
using System.Globalization;

namespace Garlavia.Sollerix.Zenrator.Client.Code
{
  public static class Utility
     {
    /// <summary>
    /// Parameter ids that IsParamDepth treats as depth.
    /// </summary>
    public static readonly long DEPTH_M = 0x80d1L;
    public static readonly long DEPTH_F = 0x80d2L;
    /// <summary>
    /// Filters are "label|pattern" pairs, and a dialog's selected pair is numbered from 1, matching
    /// the enums below. CSV and CSV-Hydras share *.CSV, so only the index (1 or 3) tells them
    /// apart.
    /// </summary>
    public static readonly string LOG_FILE_EXPORT_FILTER_STRING = "CSV|*.CSV|XLSX|*.XLSX|CSV-Hydras|*.CSV";
    public static readonly string HLF_FILTER_STRING = "Selvenor File Format| *.HLF";
    public static readonly string TSV_FILTER_STRING = "Tab Separated Values |*.TSV";
    public static readonly string CSV_FILTER_STRING = "CSV|*.CSV";
    public static readonly string FIRMWARE_FILTER_STRING = string.Format("{0}|*.bin", UIStrings.UpdateFirmware_FirmwareFiles);
    public static readonly string ZIP_FILTER_STRING = "ZIP|*.zip";

    public enum LogfileExportFilterIndex
    {
        CsvIndex = 1,
        XlsxIndex = 2,
        HydrasIndex = 3
    }

    public enum LogfileFilterIndex
    {
      HlfIndex = 1
    };

    public enum CsvFilterIndex
    {
      CsvIndex = 1
    };

    public enum SetupFilterIndex
    {
        TsvIndex =1
    };

    /// <summary>
    /// ToUnicode turns a virtual key, its scan code and a 256-byte keyboard state into characters
    /// written to pwszBuff; GetCharFromKey calls it.
    /// </summary>
    [DllImport("user32.dll")]
    public static extern int ToUnicode(uint wVirtKey, uint wScanCode, byte[] lpKeyState, [Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pwszBuff, int cchBuff, uint wFlags);

    [DllImport("user32.dll")]
    public static extern bool GetKeyboardState(byte[] lpKeyState);

    [DllImport("user32.dll")]
    public static extern uint MapVirtualKey(uint uCode, MapType uMapType);

    /// <summary>
    /// SHA-1 over the UTF-16 little-endian bytes of str, returned as 40 uppercase hex characters; a
    /// null str throws from GetBytes.
    /// </summary>
    public static string HashString(string str)
    {
      // Create a new instance of the SHA1 class
      SHA1 sha = new SHA1CryptoServiceProvider();
      string TextToHash = string.Empty;
      //Compute hash using the SHA1 object
      byte[] bTarget = sha.ComputeHash(Encoding.Unicode.GetBytes(str));

      //Convert the Byte array to a string
      foreach (byte col in bTarget)
      {
        // X2 writes two uppercase hex digits per byte, e.g. 0x0A gives "0A".
        TextToHash += string.Format(@"{0,2:X2}", col);
      }
      return TextToHash;
    }

    /// <summary>
    /// Modes for MapVirtualKey; GetCharFromKey uses only MAPVK_VK_TO_VSC.
    /// </summary>
    public enum MapType : uint
    {
      MAPVK_VK_TO_VSC = 0x0,
      MAPVK_VSC_TO_VK = 0x1,
      MAPVK_VK_TO_CHAR = 0x2,
      MAPVK_VSC_TO_VK_EX = 0x3
    }

    /// <summary>
    /// Returns the index of the highest set bit, scanning from bit 7 down. For example, 0x14 (bits
    /// 2 and 4) gives 4. A status of 0 also returns 0, the same as 1.
    /// </summary>
    public static byte statusToBitNumber(byte status)
    {
      byte ret = 0;
      for (int scan = 7; scan >= 0; scan--)
      {
        byte val = Convert.ToByte(Math.Pow(2, scan));
        if ((val & status) == val)
        {
          ret = (byte)scan;
          break;
        }
      }
      return ret;
    }

    /// <summary>
    /// A saved setting under "LineColor_&lt;paramGroup&gt;" (e.g. "LineColor_7") holds a signed
    /// ARGB int as decimal text and wins over the palette. A value that is not an integer makes
    /// int.Parse throw.
    /// </summary>
    public static System.Drawing.Color GetLineColor(ushort paramGroup, int idx)
    {
      string paramGroupColorKey = string.Format("{0}_{1}", "LineColor", paramGroup);

      if (SystemSettingsRepository.DoesKeyExist(paramGroupColorKey))
      {
        var savedColor = SystemSettingsRepository.GetKeyValue(paramGroupColorKey);
        var savedArgb = int.Parse(savedColor);
        return System.Drawing.Color.FromArgb(savedArgb);
      }
      else
      {
        return GetLineColor(idx);
      }
    }

    public static System.Drawing.Color GetLineColor(int idx)
    {
      // Wraps the index onto the palette, e.g. idx 10 gives 1 (green). A negative idx keeps a
      // negative remainder in C#, so it reaches the default case.
      idx = idx % 9;  // We currently have nine line colors defined.

      int argb;
      switch (idx)
      {
        case 0: //Blue
          // The unchecked cast is needed because 0xFF000000 and above exceed int.MaxValue; the FF
          // alpha makes the color opaque.
          argb = unchecked((int)(0xFF415DAE));
          break;

        case 1: //Green
          argb = unchecked((int)(0xFF36B34B));
          break;

        case 2: //Black
          argb = unchecked((int)(0xFF0B0B0B));
          break;

        case 3: //Red
          argb = unchecked((int)(0xFFE62A2C));
          break;

        case 4: //Purple
          argb = unchecked((int)(0xFF9056A3));
          break;

        case 5: //Teal
          argb = unchecked((int)(0xFF69C5D8));
          break;

        case 6: //Orange
          argb = unchecked((int)(0xFFEC7C28));
          break;

        case 7: //Gray
          argb = unchecked((int)(0xFF666666));
          break;

        case 8: //Light Gray
          argb = unchecked((int)(0xFFA6A6A6));
          break;
        default: //same as the first color
          argb = unchecked((int)(0xFF415DAE));
          break;
      }

      return System.Drawing.Color.FromArgb(argb);
    }

    /// <summary>
    /// Device timestamps count seconds from 2000-01-01 00:00 with Kind Unspecified, e.g. 86400
    /// gives 2000-01-02.
    /// </summary>
    public static DateTime GetDateFromTotalSeconds(UInt32 secs)
    {
      DateTime dt = new DateTime(2000, 1, 1, 0, 0, 0);

      return dt.AddSeconds((double)secs);
    }

    /// <summary>
    /// Inverse of GetDateFromTotalSeconds; fractional seconds are truncated. The result fits in
    /// UInt32 only for dates from 2000 up to about 136 years later.
    /// </summary>
    public static UInt32 GetTotalSecondsFromDate(DateTime dt)
    {
      DateTime dtRef = new DateTime(2000, 1, 1, 0, 0, 0);
      return (UInt32)(dt - dtRef).TotalSeconds;
    }

    public static Byte GetTimeZoneIDFromSystem()
    {
      int tzID = 0;

      // Uses the offset in effect right now, so daylight saving changes the result. Half-hour
      // zones lose their fraction because Hours is whole.
      int currentOffset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).Hours;

      // Hours is already an integer, so this remainder is always 0 and the low two bits stay
      // clear. Whole hours go in bits 2-5 and bit 7 marks a negative offset, as the log-file parser
      // reads it. Example: UTC-5 gives (5 << 2) | 0x80 = 0x94.
      int temp = (int)(currentOffset % 0.25);
      tzID |= (byte)(temp);

      // Hours range from -12 to 14, so the shifted magnitude is at most 56 and never reaches bit
      // 7.
      temp = Math.Abs(currentOffset);
      temp = temp << 2;
      tzID |= (byte)(temp);

      if (currentOffset < 0)
        tzID |= (byte)(0x80);
      else
        tzID &= (byte)(0x7F);

      return (byte)(tzID);
    }

    public static float FormatDecimalPlaces(float value, byte decCount)
    {
      try
      {
        // Rounds half to even, e.g. 2.5 at 0 places gives 2. decCount above 15 makes Math.Round
        // throw, and the catch then returns the value unrounded.
        return (float)Math.Round(value, decCount);
      }
      catch
      {
        return value;
      }
    }

    /// <summary>
    /// Scales the element to fit the printable area with its aspect ratio kept, prints it, then
    /// restores the transform. Nothing happens if the dialog is cancelled.
    /// </summary>
    public static void PrintVisualElement(FrameworkElement element)
    {
      System.Windows.Controls.PrintDialog printDlg = new System.Windows.Controls.PrintDialog();

      if (printDlg.ShowDialog() == true)
      {
        System.Printing.PrintCapabilities capabilities = printDlg.PrintQueue.GetPrintCapabilities(printDlg.PrintTicket);

        double scale = Math.Min(capabilities.PageImageableArea.OriginWidth, capabilities.PageImageableArea.OriginHeight);

        // Extra inset so the content sits at least 10 units from the page edge. For example,
        // imageable origins of 4 and 6 give scale 4 and abs 6, so printing starts at (10, 12) and
        // each extent shrinks by 12.
        double abs = Math.Max(0, 10 - scale);
        System.Windows.Size visibleSize = new System.Windows.Size();

        visibleSize.Width = capabilities.PageImageableArea.ExtentWidth - (abs * 2);
        visibleSize.Height = capabilities.PageImageableArea.ExtentHeight - abs * 2;

        double objectWidth = element.ActualWidth;
        double objectHeight = element.ActualHeight;

        // One uniform factor fits both dimensions, e.g. area 700x1000 and element 1400x500 give
        // min(0.5, 2) = 0.5.
        double scale2 = Math.Min(visibleSize.Width / objectWidth, visibleSize.Height / objectHeight);

        System.Windows.Size newSize = new System.Windows.Size(element.ActualWidth * scale2, element.ActualHeight * scale2);
        System.Windows.Point originPoint = new System.Windows.Point(capabilities.PageImageableArea.OriginWidth + abs, capabilities.PageImageableArea.OriginHeight + abs);

        element.LayoutTransform = new ScaleTransform(scale2, scale2);

        element.Measure(newSize);

        element.Arrange(new Rect(originPoint, newSize));

        printDlg.PrintVisual(element, "Selvenor Operating Software");

        // Resets to identity so the on-screen element returns to its unscaled size after printing.
        element.LayoutTransform = new ScaleTransform(1, 1);

      }
    }

    /// <summary>
    /// Builds a column whose cells are a Grid holding a left-aligned TextBlock. The TextBlock is
    /// bound to the given path with 10 units of left padding.
    /// </summary>
    public static GridViewColumn CreateGridViewColumn(string binding, string header)
    {
      GridViewColumn col = new GridViewColumn();

      DataTemplate dt = new DataTemplate();
      dt.DataType = typeof(DateTime);

      FrameworkElementFactory grid = new FrameworkElementFactory(typeof(Grid));
      grid.Name = "dtGrid";

      FrameworkElementFactory txt = new FrameworkElementFactory(typeof(TextBlock));

      txt.SetBinding(TextBlock.TextProperty, new Binding(binding));
      txt.SetValue(TextBlock.PaddingProperty, new Thickness(10, 0, 0, 0));
      txt.SetValue(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Left);
      grid.AppendChild(txt);

      dt.VisualTree = grid;
      col.CellTemplate = dt;

      col.Header = header;

      return col;
    }

    /// <summary>
    /// Expects names shaped "FF_MM_&lt;hex revision&gt;..." with family and model as two hex
    /// digits. Only the six-character prefix length is used; its content is not compared. For
    /// example, "0A_03_1F2.bin" gives revision "1F2", that is 0x1F2 = 498. More than four hex
    /// digits makes UInt16.Parse overflow.
    /// </summary>
    public static ushort GetFWVersionFromFileName(string fileName, byte family, byte model)
    {
      ushort version = 0;

      string revision = string.Empty;

      string strFamFW = string.Format("{0:X}", family);
      string strModFW = string.Format("{0:X}", model);

      if (strFamFW.Length == 1)
        strFamFW = "0" + strFamFW;
      if (strModFW.Length == 1)
        strModFW = "0" + strModFW;

      string fwPreString = strFamFW + "_" + strModFW + "_";

      // The scan stops before the last character and at the first non-hex character, such as the
      // dot of the extension.
      for (int index = fwPreString.Length; index < fileName.Length - 1; index++)
      {
        if (!IsNumeric(fileName[index]))
          break;
        else
          revision += fileName[index];
      }

      if (revision.Length > 0)
        version = UInt16.Parse(revision, System.Globalization.NumberStyles.HexNumber);

      return version;
    }

    /// <summary>
    /// Despite the name, returns true for any single hex digit: 0-9, A-F or a-f.
    /// </summary>
    public static bool IsNumeric(char s)
    {
      Int32 port;
      if (Int32.TryParse(s.ToString(), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture, out port))
      {
        return true;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Case-insensitive check, so "log.HLF" is returned unchanged and "log" becomes "log.hlf".
    /// </summary>
    public static string AppendHLFIfNeeded(string fileName)
    {
      var hlfExt = ".hlf";
      var ic = CultureInfo.CreateSpecificCulture("en-US");

      if (fileName.EndsWith(hlfExt, true, ic))
        return fileName;

      return fileName + hlfExt;
    }

    public static string getVersion()
            {
                Assembly executingAssem = Assembly.GetExecutingAssembly();
                Version versionInfo = executingAssem.GetName().Version;
                return versionInfo.ToString();
            }

            public static uint CalculateCRC(string filePath)
            {
                uint retVal;
                // The whole file is read into memory before the checksum is computed.
                byte[] fileBytes = System.IO.File.ReadAllBytes(filePath);
                Crc32 crc32 = new Crc32();
                retVal = crc32.ComputeChecksum(fileBytes);
                return retVal;
            }

            /// <summary>
            /// Returns only the file name, not the full path. For example, with "log.csv" and
            /// "log(1).csv" present, base "log" and extension ".csv" give "log(2).csv". fnameExt
            /// must carry its own dot.
            /// </summary>
            public static string GetUniqueFileName(string filePath, string fnameBase, string fnameExt)
            {
                string fileName = fnameBase + fnameExt;

                int i = 1;
                //while the file exists, format the file name with (n) until it no longer exists

                while (File.Exists(System.IO.Path.Combine(filePath, fileName)))
                {
                    fileName = string.Format("{0}({1}){2}", fnameBase, i, fnameExt);
                    i++;
                }

                return fileName;
            }

            /// <summary>
            /// Copies all bytes of the input to the end of the output, creating the output if
            /// absent. Errors surface as exceptions; the method never returns false.
            /// </summary>
            public static bool AppendFileToAnother(string inputPath, string outputPath)
            {
                using (var fs = new FileStream(inputPath, FileMode.Open, FileAccess.Read))
                {
                    using (var output = new FileStream(outputPath, FileMode.Append, FileAccess.Write))
                    {
                        fs.CopyTo(output);
                        fs.Close();
                        output.Close();
                    }
                }
                return true;
            }

			/// <summary>
			/// Convert Key object to a keyboard character similar to typing the key without any modifier keys like shift.
			/// </summary>
			/// <param name="key"></param>
			/// <returns></returns>
			public static char GetCharFromKey(Key key)
			{
				// A space is returned when the key yields no character.
				char ch = ' ';
				int virtualKey = KeyInterop.VirtualKeyFromKey(key);

				byte[] keyboardState = new byte[256];
				// Fills the current thread's key states, which ToUnicode uses for Shift, Caps Lock
				// and similar keys.
				GetKeyboardState(keyboardState);

				uint scanCode = MapVirtualKey((uint)virtualKey, MapType.MAPVK_VK_TO_VSC);
				StringBuilder stringBuilder = new StringBuilder(2);

				// ToUnicode returns -1 for a dead key, 0 for no translation, and the character
				// count otherwise. With a buffer of 2, any positive count keeps only the first
				// character.
				int result = ToUnicode((uint)virtualKey, scanCode, keyboardState, stringBuilder, stringBuilder.Capacity, 0);
				switch (result)
				{
					case -1:
						break;
					case 0:
						break;
					case 1:
						{
							ch = stringBuilder[0];
							break;
						}
					default:
						{
							ch = stringBuilder[0];
							break;
						}
				}

				return ch;
			}

            /// <summary>
            /// True only when the HEPI conversion of this local date to UTC seconds yields 0.
            /// </summary>
            public static bool IsZeroSecondsUTC(DateTime localDate)
            {
                bool ret = false;
                var uTCTimeSeconds = Garlavia.Sollerix.HEPI.Utility.GetTotalSecondsUTCFromLocalDate(localDate);
                if (uTCTimeSeconds == 0)
                {
                    ret = true;
                }
                return ret;
            }

            /// <summary>
            /// Shows exactly decPlaces decimals from 0 to 10, using the current culture's
            /// separator, e.g. 3.14159 with 2 gives "3.14" in en-US. Larger counts fall back to
            /// whole numbers.
            /// </summary>
            public static string FormatValueToShowDec(float value, byte decPlaces)
            {
                switch (decPlaces)
                {
                    case 0:
                        return string.Format("{0:0}", value);

                    case 1:
                        return string.Format("{0:0.0}", value);

                    case 2:
                        return string.Format("{0:0.00}", value);

                    case 3:
                        return string.Format("{0:0.000}", value);

                    case 4:
                        return string.Format("{0:0.0000}", value);

                    case 5:
                        return string.Format("{0:0.00000}", value);

                    case 6:
                        return string.Format("{0:0.000000}", value);

                    case 7:
                        return string.Format("{0:0.0000000}", value);

                    case 8:
                        return string.Format("{0:0.00000000}", value);

                    case 9:
                        return string.Format("{0:0.000000000}", value);

                    case 10:
                        return string.Format("{0:0.0000000000}", value);

                    default:
                        return string.Format("{0:0}", value);
                }
            }

      public static bool IsParamDepth(long id)
      {
        if (id == DEPTH_M || id == DEPTH_F)
            return true;
        return false;
      }

        /// <summary>
        /// Returns the round-trip time in ms, or -1 on failure or any exception. Without a host, it
        /// pings the first DNS server found on any interface, else 8.8.8.8. It sends 32 bytes with
        /// a 600 ms timeout and DontFragment set.
        /// </summary>
        public static long PingHost(string hostName = "")
        {
            var isParameterSet = hostName != "";

            try 
            {
                if( hostName == "")
                    {
                        foreach(NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces()) 
                        {
                            IPInterfaceProperties ipProps = ni.GetIPProperties();
                            IPAddressCollection dnsAddrColl = ipProps.DnsAddresses;
                            if(dnsAddrColl.Count > 0)
                                {
                                    hostName = dnsAddrColl[0].ToString();
                                    break;
                                }
                        }
                        if( hostName == "") //if network isnt working properly dnsAddreses could be empty, so we defalt to google
                            hostName = "8.8.8.8";
                    }
                Ping pingSender = new Ping ();
                PingOptions options = new PingOptions ();

                // Use the default Ttl value which is 128,
                // but change the fragmentation behavior.
                options.DontFragment = true;

                // Create a buffer of 32 bytes of data to be transmitted.
                string data = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
                byte[] buffer = Encoding.ASCII.GetBytes (data);
                int timeout = 600;
                PingReply reply = pingSender.Send (hostName, timeout, buffer, options);
                if (reply.Status == IPStatus.Success)
                {
                    return reply.RoundtripTime;
                }
                else
                    {
                        if(hostName != "8.8.8.8" && !isParameterSet)
                        {
                            reply = pingSender.Send ("8.8.8.8", timeout, buffer, options);
                            if (reply.Status == IPStatus.Success)
                            {
                                return reply.RoundtripTime;
                            }
                            else
                                return -1;
                        }
                        else
                            return -1;
                    }
                }                
            catch (System.Exception) {
                return -1;
            }
        }

        /// <summary>
        /// True when the times differ by more than one hour in either direction; a gap of exactly
        /// 3600 seconds returns false. DateTime.Kind is not taken into account.
        /// </summary>
        public static bool IsDeviceTimeDifferentFromComputerTime(DateTime deviceTime, DateTime computerTime)
        {
            var timeToCompare = computerTime;
            var atMid = deviceTime;
            var timeDifference = Math.Abs((timeToCompare - atMid).TotalSeconds);
            var threshold = 3600;

            if (timeDifference > threshold)
                return true;

            return false;
        }
	}
}

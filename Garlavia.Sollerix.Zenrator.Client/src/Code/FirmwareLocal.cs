using Garlavia.Sollerix.Zenrator.Client.Code;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Garlavia.Sollerix.Zenrator.Client.Code
{
    /// <summary>
    /// FirmwareLocal will handle finding the appropriate file in the configured firmware folder to go with an instrument
    /// </summary>
    public class FirmwareLocal : ViewModelBase
    {
        #region fields

        private Dictionary<string, uint> _firmwareInstallFiles;

        #endregion
        protected string crcListName = "CRCList.txt";
        public FirmwareLocal() : base(Client.Settings.GlobalSettings.Instance.ClientLogger)
        {
            
        }

        //Get the filename in the local folder that corresponds to the family/model combo requested
        public string GetFirmwareFileName(byte family, byte model)
        {
            string targetFilename = string.Empty;
            string firmwarePrefix;

            string fmh = string.Format("{0:X}", family);
            string mdh = string.Format("{0:X}", model);

            //If the hex value is only one character (ie, '5'), we need to prefix a zero to it to make it seem like a hex value instead of part of a decimal value
            if (fmh.Length == 1)
            { fmh = "0" + fmh; }

            if (mdh.Length == 1)
            { mdh = "0" + mdh; }

            firmwarePrefix = fmh + "_" + mdh + "_"; //Build a string with the correct format - `01_08_XXXX.bin
            string str = string.Empty;

           foreach (string key  in FirmwareInstallFiles.Keys)
            {
                str = key;
                //If it starts with the portion of firmware file name that is known, then we can break
                if (str.StartsWith(firmwarePrefix))
                {
                    targetFilename = str;
                    break;
                }
            }

            //If none was found with the correct first part of the name, we'll return empty string
            return targetFilename;

        }

        #region Private methods

        //Get the list of files in the firmware install folder, by CRC
        private Dictionary<string, uint> FirmwareInstallFiles
        {
            get
            {
                if (_firmwareInstallFiles == null)
                {
                    try
                    {
                        using (StreamReader sr = new StreamReader(FFCrcListFilePath))
                        { _firmwareInstallFiles = ParseCRCListFile(sr); }
                    }
                    catch (Exception)
                    { _firmwareInstallFiles = new Dictionary<string, uint>(); }

                }
                return _firmwareInstallFiles;
            }
        }

        //Parse the CRC list file. The format is 
        /*
         01_04_3034.bin,6CC61DCD 
         01_01_1001.bin,8C04EE8 
         00_04_3043.bin,11AFCF2F 
         01_08_A004.bin,8985B4C5 
         */
        private Dictionary<string, uint> ParseCRCListFile(StreamReader reader)
        {
            Dictionary<string, uint> ret = new Dictionary<string, uint>();

            ret = new Dictionary<string, uint>();

            while (!reader.EndOfStream)
            {
                string line = reader.ReadLine();
                string[] items = line.Split(',');
                if (items.Length < 2)
                { continue; }
                ret[items[0]] = uint.Parse(items[1], NumberStyles.HexNumber);

            }

            return ret;
        }



        //Get the FF folder location from the global settings
        public string FirmwareFolder
        {
            get
            {
                
                return GlobalSettings.Instance.FirmwareFilePath;
            }
        }

        //Get the FF CRC File Name List path 
        public string FFCrcListFilePath
        {
            get { return Path.Combine(FirmwareFolder, crcListName); }
        }
        #endregion
    }
}

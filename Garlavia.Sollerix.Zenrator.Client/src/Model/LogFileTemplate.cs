/*
 * Extends LogFile with a TemplateName, so that a log setup can be saved and reused as a named
 * template. The setup covers dates, warm-up time, primary and secondary intervals, user, office,
 * location, status and secondary triggers. The factory copies these values onto the inherited
 * LogFile members. IDataErrorInfo validation reports a blank TemplateName, and IsValid runs the
 * same check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Garlavia.Sollerix.HEPI;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;

namespace Garlavia.Sollerix.Zenrator.Client.Model
{
    public class LogFileTemplate: LogFile, IDataErrorInfo
    {
        public static LogFileTemplate CreateLogFileTemplate(long id, string templateName, string fileName, DateTime startDate, DateTime endDate, 
            long warmupTime, long primaryInterval, long secondaryInterval, string user, string officeName, string officeDetail, string locationName, 
            string locationDetail, LogStatusEnum status, List<SecondaryTrigger> triggers)
        {

            // The long timing arguments are cast to uint. In the default unchecked context,
            // negative values and values above uint.MaxValue wrap, so -1 becomes 4294967295.
            return new LogFileTemplate()
            {
                ID = id,
                TemplateName = templateName,
                Name = fileName,
                StartDate = startDate,
                EndDate = endDate,
                WarmUpTime = (uint)warmupTime,
                PrimaryInterval = (uint)primaryInterval,
                SecondaryInterval = (uint)secondaryInterval,
                Username = user,
                OfficeName = officeName,
                OfficeDetail = officeDetail,
                LocationName = locationName,
                LocationDetail = locationDetail,
                Status = status,
                SecondaryTriggers = triggers
            };
        }
        /// <summary>
        /// Every member keeps its default, so TemplateName is null and the new template reports a
        /// validation error until a name is set.
        /// </summary>
        public static LogFileTemplate CreateNewTemplate()
        {
            return new LogFileTemplate();
        }
        
        public string TemplateName { get; set; }

        

        #region IDataErrorInfo Members
        private static readonly string[] ValidatedProperties = { "TemplateName" };
        string IDataErrorInfo.Error
        {
            // No object-level error is reported. Errors come only per property, through the
            // indexer.
            get { return null; }
        }

        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                return GetValidationError(propertyName);
            }
        }
        public Boolean IsValid
        {
            get
            {
                foreach (string property in ValidatedProperties)
                {
                    if (GetValidationError(property) != null)
                        return false;
                }
                return true;
            }
        }
        #endregion

        #region Validation
        private string GetValidationError(string propertyName)
        {
            // Any name outside ValidatedProperties returns null, meaning it is valid.
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;

            string error = null;
            switch (propertyName)
            {
                case "TemplateName":
                    error = ValidateTemplateName();
                    break;
            }

            return error;
        }

        private string ValidateTemplateName()
        {
            if (IsStringMissing(TemplateName))
                return UIStrings.LogFileTemplate_TemplateBlank;

            return null;
        }

        /// <summary>
        /// Null, empty and whitespace-only template names all count as missing.
        /// </summary>
        static bool IsStringMissing(string value)
        {
            return
                String.IsNullOrEmpty(value) ||
                value.Trim() == String.Empty;
        }
        #endregion
    }
}

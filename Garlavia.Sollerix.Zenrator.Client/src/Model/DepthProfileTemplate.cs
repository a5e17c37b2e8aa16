/*
 * Holds the settings of a saved depth profile template: depth increment, surface and bottom
 * measurement, direction, automatic modes, an optional manual depth, the stability check and the
 * unit choice. It reports validation errors to data binding through IDataErrorInfo. Only the names
 * in ValidatedProperties are checked; TemplateName is the only one, and it must contain a
 * non-whitespace character. IsValid runs the same check without going through binding.
 */
using System;
using System.ComponentModel;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;

namespace Garlavia.Sollerix.Zenrator.Client.Model
{
    public class DepthProfileTemplate : IDataErrorInfo
    {
        /// <summary>
        /// The units enum is stored as its integer value in UnitsIndex.
        /// </summary>
        public static DepthProfileTemplate CreateDepthProfileTemplate(long id, string templateName,
            float depthIncrement, int surfaceMeasurement, int bottomMeasurement, bool isTopToBottom, 
            bool isAutomatic, bool isAutoDepth, int? manualDepth, bool useStabilityCheck, DepthProfileSettingsViewModel.EDepthUnits unitsIndex)
        {

            return new DepthProfileTemplate()
            {
                ID = id,
                TemplateName = templateName,
                DepthIncrement = depthIncrement,
                SurfaceMeasurement = surfaceMeasurement,
                BottomMeasurement = bottomMeasurement,
                IsTopToBottom = isTopToBottom,
                IsAutomatic = isAutomatic,
                IsAutoDepth = isAutoDepth,
                ManualDepth = manualDepth,
                UseStabilityCheck = useStabilityCheck,
                UnitsIndex = (int)unitsIndex
            };
        }
        /// <summary>
        /// Every member keeps its default, so ID is 0, ManualDepth is null, and the null
        /// TemplateName fails validation until a name is set.
        /// </summary>
        public static DepthProfileTemplate CreateNewTemplate()
        {
            return new DepthProfileTemplate();
        }

        public long ID { get; set; }
        public string TemplateName{ get; set; }
        public float DepthIncrement { get; set; }
        public int SurfaceMeasurement { get; set; }
        public int BottomMeasurement { get; set; }
        public bool IsTopToBottom { get; set; }
        public bool IsAutomatic { get; set; }
        public bool IsAutoDepth { get; set; }
        /// <summary>
        /// Null when no manual depth is given.
        /// </summary>
        public int? ManualDepth {get;set;}
        public bool UseStabilityCheck { get; set; }
        public int UnitsIndex { get; set; }

        #region IDataErrorInfo Members
        private static readonly string[] ValidatedProperties = { "TemplateName" };
        /// <summary>
        /// No object-level error is reported. Errors come only per property, through the indexer.
        /// </summary>
        string IDataErrorInfo.Error
        {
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
            // Any property not listed is treated as valid and returns null.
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
        /// True for null, empty or whitespace-only text such as "   ".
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

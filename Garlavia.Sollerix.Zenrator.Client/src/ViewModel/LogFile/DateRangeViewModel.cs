/*
 * Backs a dialog that collects a start and an end date and time for a log-file range. The
 * time-of-day entry is shown either as a 24-hour control or as an AM/PM control, chosen from the
 * global AMPMTimeFormat setting. OK is allowed only when the combined start is not later than the
 * combined end.
 */
using Garlavia.Sollerix.Zenrator.Client.ViewModel;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using System;
using System.ComponentModel;
using System.Windows;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.LogFile
{
    public class DateRangeViewModel : DialogViewModelBase
    {
        #region Constructor
        public DateRangeViewModel()
            : base(GlobalSettings.Instance.ClientLogger)
        {
            DisplayName = UIStrings.DateRangeView_Title;
        }
        #endregion // Constructor

        #region Properties
        /// <summary>
        /// The dialog uses a fixed size of 420 by 280.
        /// </summary>
        public int WindowWidth
        {
            get { return 420; }
        }

        public int WindowHeight
        {
            get { return 280; }
        }

        /// <summary>
        /// Exactly one of the two time controls is visible at a time. Hidden keeps the layout space
        /// of the other, so the two controls can overlap in the same spot.
        /// </summary>
        public Visibility Show24HrTimeControl
        {
            get
            {
                if(GlobalSettings.Instance.AMPMTimeFormat)
                {
                    return Visibility.Hidden;
                }
                return Visibility.Visible;
            }
        }

        public Visibility ShowAMPMTimeControl
        {
            get
            {
                if (GlobalSettings.Instance.AMPMTimeFormat)
                {
                    return Visibility.Visible;
                }
                return Visibility.Hidden;
            }
        }

        /// <summary>
        /// These auto-properties raise no change notification. Until they are set they stay at
        /// DateTime.MinValue and TimeSpan.Zero, so both ends are equal and OK is allowed.
        /// </summary>
        public DateTime StartDate
        {
            get;
            set;
        }

        public TimeSpan StartTime
        {
            get;
            set;
        }
        public DateTime EndDate
        {
            get;
            set;
        }

        public TimeSpan EndTime
        {
            get;
            set;
        }
        #endregion // Properties

        /// <summary>
        /// Each date has its time added before comparing, and equal values pass. For example, a
        /// start on the 10th at 14:00 and an end on the 10th at 09:30 disable OK. Any time already
        /// on StartDate or EndDate is kept and adds to the TimeSpan.
        /// </summary>
        protected override bool OnOk
        {
            get
            {
                bool isDateTimeValid = true;

                if(StartDate.Add(StartTime) > EndDate.Add(EndTime))
                {
                    isDateTimeValid = false;
                }

                return isDateTimeValid;
            }
        }
    }
}

/*
 * Holds the data types and lookups for external dependencies. Status failures are carried by an
 * exception that keeps the status byte next to its message. The static repository forwards each
 * query to the shared HepiCom object on GlobalSettings.Instance and keeps no state of its own. The
 * system-wide query is skipped while the bootloader-mode flag is set. ExternalDependancy
 * identifies a device by family, model, address and component number, together with a dependency
 * ID and an optional value.
 */
using System;
using System.Collections.Generic;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;

namespace Garlavia.Sollerix.Zenrator.Client.DataAccess
{
    /// <summary>
    /// Exception class posted when an error is encountered while evaluating the responsestatus of a command
    /// </summary>
    class ResponseStatusException : AlvoviaBaseException
    {
        public ResponseStatusException(string message, byte responseStatus) : base(message)
        {
            ResponseStatus = responseStatus;
        }

        public ResponseStatusException(string message, byte responseStatus, Exception innerEx) : base(message, innerEx)
        {
            ResponseStatus = responseStatus;
        }
        /// <summary>
        /// Set from the constructor argument and left public so it can be changed after the
        /// exception is created.
        /// </summary>
        public byte ResponseStatus { get; set; }
    }
    
    public static class ExternalDependencyRepository
    {
        /// <summary>
        /// Get a list of external dependencies applicable for a particular sensor
        /// </summary>
        /// <param name="sensor"></param>
        /// <returns></returns>
        public static List<ParameterViewModel> GetDependeciesForDevice(Component sensor)
        {
            // The list comes straight from HepiCom with no null check or copy, so callers share
            // whatever object it returns.
            var dependencyObject = GlobalSettings.Instance.HepiCom.GetDependenciesForDevice(sensor);
            return dependencyObject;
        }

        /// <summary>
        /// Get a list of external dependencies required for the current system 
        /// </summary>
        /// <returns></returns>
        public static List<ParameterViewModel> GetSystemExternalDependecies()
        {
            // Starting at null means callers get null, not an empty list, while the
            // bootloader-mode flag is set and must check for it.
            List<ParameterViewModel> listExDependency = null;
            if (!GlobalSettings.Instance.SondeInBootloaderMode)
            {
                listExDependency = GlobalSettings.Instance.HepiCom.GetSystemExternalDependeciesInParameterVMs();
            }
            return listExDependency;
        }
    }

    public class ExternalDependancy
    {
        public byte DeviceFamily;
        public byte DeviceModel;
        public byte DeviceAddress;
        public byte DeviceComponentNumber;
        public int DependancyID;
        public float DeviceValue;

        /// <summary>
        /// DeviceValue is not set here and keeps the float default of 0.
        /// </summary>
        public ExternalDependancy(byte family, byte model, byte address, byte component, int id)
        {
                DeviceFamily = family;
                DeviceModel = model;
                DeviceAddress = address;
                DeviceComponentNumber = component;
                DependancyID = id;
        }

        public ExternalDependancy(byte family, byte model, byte address, byte component, int id, float value)
        {
            DeviceFamily = family;
            DeviceModel = model;
            DeviceAddress = address;
            DeviceComponentNumber = component;
            DependancyID = id;
            DeviceValue = value;
        }
    }
}

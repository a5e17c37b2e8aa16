/*
 * Holds a parent-linked cache of a sonde's devices and their components, built from TSMDevice and
 * TSMComponent records. Each DeviceCache wraps every component of its device and passes itself in,
 * so each ComponentCache can reach its device and each device can reach its sonde.
 */
namespace Garlavia.Sollerix.Zenrator.Client.Model
{
    using System.Collections.Generic;
    using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

    class SondeCache
    {
        List<DeviceCache> Devices;
        public SondeCache()
        {
            this.Devices = new List<DeviceCache>();
        }

        public byte Address { get; set; }
        public string Name { get; set; }
        public string SerialNumber { get; set; }

        public void LoadData() { }
    }

    class DeviceCache
    {
        List<ComponentCache> Components;
        SondeCache Parentsonde;

        /// <summary>
        /// The device does not add itself to the sonde's Devices list, so links run from child to
        /// parent only; the component list follows the order of device.SMComponent.
        /// </summary>
        public DeviceCache(TSMDevice device, SondeCache sonde)
        {
            this.Parentsonde = sonde;
            this.Components = new List<ComponentCache>();
            this.Family = device.DevInfoDev.DevFamily;
            this.Model = device.DevInfoDev.DevModel;
            foreach (TSMComponent c in device.SMComponent)
                this.Components.Add(new ComponentCache(c, this));
        }

        public byte Family { get; set; }
        public byte Model { get; set; }
    }

    class ComponentCache
    {
        public DeviceCache ParentDevice;
        List<ParameterCache> parameters;

        public ComponentCache(TSMComponent component,DeviceCache device)
        {
            this.ParentDevice = device;
            this.parameters = new List<ParameterCache>();
            this.Component = component.ComponentNumInDevice;

        }
        public byte Component { get; set; }
    }
}

/*
 * Memoises panels and devices by type and numeric id so that each pair is loaded once per cache
 * instance. Every miss calls the loader with THROW, so any failure lands in a single catch that
 * applies the cache's own FAILACTION: return null, return an Unknown placeholder, or rethrow.
 * Nulls and placeholders are not stored, so a failed id is tried again on the next call.
 */
using System;
using System.Collections.Generic;
using Lorletor.Devices.Common;

namespace Lorletor.Panels.Common
{
    public class PanelDeviceCache
    {
        /// <summary>
        /// Set once in the constructor and consulted only when a lookup or load throws.
        /// </summary>
        private Device.FAILACTION mFailAction;
        Dictionary<Type, Dictionary<int, Panel>> mPanelCache =
            new Dictionary<Type, Dictionary<int, Panel>>();
        /// <summary>
        /// The inner dictionary holds the devices for one panel key, each created from that panel's
        /// DeviceType.
        /// </summary>
        Dictionary<Panel, Dictionary<int, Device>> mDeviceCache =
            new Dictionary<Panel, Dictionary<int, Device>>();

        public PanelDeviceCache(Device.FAILACTION failAction)
        { mFailAction = failAction; }

        public Panel GetPanel(Type baseType, int typeID)
        {
            try
            {
                Dictionary<int, Panel> cache;
                if (!mPanelCache.TryGetValue(baseType, out cache))
                { mPanelCache[baseType] = cache = new Dictionary<int, Panel>(); }
                Panel panel;
                if (!cache.TryGetValue(typeID, out panel))
                { cache[typeID] = panel = Panel.sLoadPanel(baseType, typeID, Device.FAILACTION.THROW); }
                return panel;
            }
            catch
            {
                switch (mFailAction)
                {
                    case Device.FAILACTION.RETURN_NULL:
                        return null;
                    case Device.FAILACTION.RETURN_UNKNOWN:
                        // A fresh placeholder Panel that carries the requested id.
                        return new Unknown(typeID);
                    case Device.FAILACTION.THROW:
                    default:
                        // A bare throw rethrows the original exception with its stack trace
                        // intact; FAILACTION values not listed also end up here.
                        throw;
                }
            }
        }

        public Device GetDevice(Panel panel, int typeID)
        {
            try
            {
                Dictionary<int, Device> cache;
                if (!mDeviceCache.TryGetValue(panel, out cache))
                { mDeviceCache[panel] = cache = new Dictionary<int, Device>(); }
                Device device;
                if (!cache.TryGetValue(typeID, out device))
                { cache[typeID] = device = Device.sCreate(panel.DeviceType, typeID, Device.FAILACTION.THROW); }
                return device;

            }
            catch
            {
                switch (mFailAction)
                {
                    case Device.FAILACTION.RETURN_NULL:
                        return null;
                    case Device.FAILACTION.RETURN_UNKNOWN:
                        return new Devices.Common.Unknown(0, typeID);
                    case Device.FAILACTION.THROW:
                    default:
                        throw;
                }
            }
        }
    }

    /// <summary>
    /// Uses the same memoising pattern as PanelDeviceCache, but keyed directly by a device base
    /// type with no panel level.
    /// </summary>
    public class DeviceCache
    {
        private Device.FAILACTION mFailAction;
        Dictionary<Type, Dictionary<int, Device>> mDeviceCache =
            new Dictionary<Type, Dictionary<int, Device>>();

        public DeviceCache(Device.FAILACTION failAction)
        { mFailAction = failAction; }

        public Device GetDevice(Type baseType, int typeID)
        {
            try
            {
                Dictionary<int, Device> cache;
                if (!mDeviceCache.TryGetValue(baseType, out cache))
                { mDeviceCache[baseType] = cache = new Dictionary<int, Device>(); }
                Device device;
                if (!cache.TryGetValue(typeID, out device))
                { cache[typeID] = device = Device.sCreate(baseType, typeID, Device.FAILACTION.THROW); }
                return device;

            }
            catch
            {
                switch (mFailAction)
                {
                    case Device.FAILACTION.RETURN_NULL:
                        return null;
                    case Device.FAILACTION.RETURN_UNKNOWN:
                        // A placeholder device built with 0 and the requested id; a new one is
                        // returned on each failure and it is never cached.
                        return new Lorletor.Devices.Common.Unknown(0, typeID);
                    case Device.FAILACTION.THROW:
                    default:
                        throw;
                }
            }
        }
    }
}

/*
 * Reads the service rows of one component from the configuration database into TService
 * structures. The family/model/number overload resolves the component id through
 * Common.GetComponentID and only then calls the id overload. That overload translates each row's
 * access and render enum ids and passes the flag, hepi_category and hepi_number columns to
 * Common.ConvertToServiceID, which forms the serviceID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using Garlavia.Sollerix.Zenrator.Common;

namespace Garlavia.Sollerix.Zenrator.ConfigSQLiteParser
{
    internal static class Services
    {
        /// <summary>
        /// services is assigned only when the id is non-zero. An unknown component leaves the
        /// caller's array unchanged, while a known component with no rows sets it to null.
        /// </summary>
        internal static void RetServicesOfComponent(byte devFamily, byte devModel, byte compNumber, SQLiteConnection con, ref TService[] services)
        {
            ushort compID = Common.GetComponentID(devFamily, devModel, compNumber, con);
            if (compID > 0)
            {
                services = RetServicesOfComponent(compID, con);
            }
        }


        /// <summary>
        /// Retrieves all services defined for a particular component.
        /// </summary>
        /// <param name="compID"></param>
        /// <param name="con"></param>
        /// <returns></returns>
        internal static TService[] RetServicesOfComponent(ushort compID, SQLiteConnection con)
        {
            SQLiteDataReader rdr = null;
            SQLiteCommand cmd = null;

            TService[] services = null;

            try
            {
                // A zero id returns null without running any query.
                if (compID > 0)
                {
					string sqlText = string.Format("SELECT * FROM service WHERE component_id = {0}", compID);

                    cmd = new SQLiteCommand(sqlText);
                    cmd.Connection = con;
                    rdr = cmd.ExecuteReader();

                    List<TService> servicesList = new List<TService>();

                    while (rdr.Read())
                    {
                        TService service = new TService();

                        long enumAccessType = (long)rdr["accessConfig_enum_id"];
                        long enumRenderType = (long)rdr["renderType_enum_id"];
                        long descID = (long)rdr["desc_deviceString_id"];
                        long nameID = (long)rdr["name_deviceString_id"];

                        // SQLite has no boolean type, so the three flag columns arrive as long.
                        // They are passed unchanged with the category and number to
                        // ConvertToServiceID.
                        long corruptsReadings = (long)rdr["corrupts_readings"];
                        long schedulingAllowed = (long)rdr["scheduling_allowed"];
                        long loggingAllowed = (long)rdr["logging_allowed"];
                        long hepiCategeory = (long)rdr["hepi_category"];
                        long hepiNumber = (long)rdr["hepi_number"];

                        service.serviceID = Common.ConvertToServiceID(corruptsReadings, schedulingAllowed, loggingAllowed, hepiCategeory, hepiNumber);
                        service.descStrIndex = (ushort)descID;
                        service.nameStrIndex = (ushort)nameID;
                        service.accessConfig = Common.GetAccessType(enumAccessType);
                        service.renderScreenType = Common.GetRenderScreenType(enumRenderType);

                        servicesList.Add(service);
                    }

                    // No rows gives null, not an empty array. A cast failure on any row also
                    // returns null, because the array is built only after the loop.
                    if (servicesList.Count > 0)
                    {
                        services = servicesList.ToArray();
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (rdr != null)
                {
                    rdr.Close();
                }
            }

            return services;
        }
    }
}

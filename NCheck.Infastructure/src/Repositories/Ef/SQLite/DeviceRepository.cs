/*
 * Stores and queries devices, their peripherals and link rows through Entity Framework 6 contexts,
 * and maps between database rows and CoreModel objects with AutoMapper. Every public method opens
 * its own short-lived context from CreateContext, does its work, and disposes the context, so no
 * tracked entity outlives a call. The connection string is kept in one static field that the
 * constructor sets, and CreateContext reads it, so every instance uses the string given to the
 * most recently constructed repository. Most writes finish with a single SaveChanges. RemoveDevice
 * and RemovePeripheral instead wrap their deletes in an explicit transaction that is committed or
 * rolled back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Util;
using Module.Utility.Util;
using System.Runtime.CompilerServices;
using CoreModel = NCheck.Core.Model;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
	/// <summary>
	/// Implements IDeviceRepository against the EF context; instances hold no state of their own
	/// beyond the shared static connection string.
	/// </summary>
	public class DeviceRepository : IDeviceRepository
	{
		/// <summary>
		/// Static, so it is shared by every instance and overwritten by each constructor call; an
		/// empty value makes CreateContext use the context's parameterless constructor.
		/// </summary>
		private static string _connectionString = string.Empty;

		[MethodImpl (MethodImplOptions.NoInlining)]
		private static NCheckDbContext CreateContext ()
		{
			// Both null and empty count as unset, so passing either to the constructor selects the
			// context's default configuration.
			if (string.IsNullOrEmpty (_connectionString)) {
				return new NCheckDbContext ();
			} else {
				return new NCheckDbContext (_connectionString);
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public DeviceRepository (string connectionString)
		{
			_connectionString = connectionString;
			// MapperHelper.MapInit runs before any Mapper.Map call in this class, so a repository
			// built through this constructor can map as soon as it exists.
			MapperHelper.MapInit ();
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public long GetFirstDeviceId ()
		{
			using (var context = CreateContext()) {
				// Loads every device row into memory and then takes the first in the order the
				// query returns them; nothing here sorts by DeviceId. An empty table makes First
				// throw InvalidOperationException.
				return context.Devices.ToList ().First ().DeviceId;
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public long GetLastDeviceId ()
		{
			using (var context = CreateContext()) {
				// Same as GetFirstDeviceId but takes the last loaded row; it throws on an empty
				// table rather than returning a sentinel.
				return context.Devices.ToList ().Last ().DeviceId;
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public long GetFirstDeviceIdByCustomer (long customerId)
		{
			using (var context = CreateContext()) {
				// Filters by customer in the database, then materialises and takes the first row;
				// a customer with no devices makes First throw.
				return context.Devices.Where (d => d.CustomerId == customerId).ToList ().First ().DeviceId;
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public long GetLastDeviceIdByCustomer (long customerId)
		{
			using (var context = CreateContext()) {
				// Last on the materialised list throws when the customer has no devices.
				return context.Devices.Where (d => d.CustomerId == customerId).ToList ().Last ().DeviceId;
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool AddDevice (CoreModel.Device device, out long inertedId)
		{
			using (var context = CreateContext()) {
				// The core device is mapped to a new database entity, which the context then
				// inserts.
				Device deviceDbObject = Mapper.Map<Device> (device);
				context.Devices.Add (deviceDbObject);
				context.SaveChanges ();
				// The store-generated DeviceId is only available after SaveChanges, so the out
				// value is read here and not before the insert.
				inertedId = deviceDbObject.DeviceId;
				return true;
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool UpdateDevice (CoreModel.Device device)
		{
			using (var context = CreateContext()) {
				Device deviceDbObject = Mapper.Map<Device> (device);
				// The mapped object is attached and marked Modified, so SaveChanges writes every
				// mapped column from the incoming object without first reading the row.
				context.Devices.Attach (deviceDbObject);
				context.Entry (deviceDbObject).State = EntityState.Modified;
				context.SaveChanges ();
				return true;
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool RemoveDevice (long id)
		{
			// isOk decides in the finally block whether the transaction is committed or rolled
			// back; it turns false only when an exception is caught.
			bool isOk = true;
			using (var context = CreateContext()) {
				using (var dt = context.Database.BeginTransaction()) {
					try {
						// When no device has this id, nothing is removed, the finally block
						// commits an empty transaction and the method falls through to return
						// false.
						Device device = context.Devices.Find (id);
						if (device != null) {
							// Delete them before deleting device to avoid CASCADE DELETE of Sqlite
							context.DeviceLogs.RemoveRange (context.DeviceLogs.Where (p => p.DeviceId == id));
							// Each RemoveRange only marks rows for deletion; no SQL runs until
							// SaveChanges.
							context.DeviceToIdPolicies.RemoveRange (context.DeviceToIdPolicies.Where (p => p.DeviceId == id));
							context.DeviceToUserGroups.RemoveRange (context.DeviceToUserGroups.Where (p => p.DeviceId == id));
							context.EventToDevices.RemoveRange (context.EventToDevices.Where (p => p.DeviceId == id));
							context.Sessions.RemoveRange (context.Sessions.Where (p => p.DeviceId == id));
							context.TaskToDevices.RemoveRange (context.TaskToDevices.Where (p => p.DeviceId == id));
							context.UserToDevices.RemoveRange (context.UserToDevices.Where (p => p.DeviceId == id));
							context.GeoLocationToDevices.RemoveRange (context.GeoLocationToDevices.Where (p => p.DeviceId == id));



							#region Remove attached Peripherals
							// This query is not materialised, so it is enumerated against the
							// database while the loop body marks related rows as deleted.
							var peripheralIdList = context.DeviceToPeripherals.Where (d => d.DeviceId == id);
							foreach (var pId in peripheralIdList)
							{
								var peripheral = context.Peripherals.Find (pId.PeripheralId);
								if (peripheral != null) {
									// Per peripheral, only the first matching row of each related
									// table is removed in this loop; the bulk RemoveRange calls
									// after the loop remove whatever other rows still match.
									var eventLogToPeripheral = context.EventLogToPeripherals.Where (p => p.PeripheralId == peripheral.PeripheralId).FirstOrDefault ();

									if (eventLogToPeripheral != null) {
										context.EventLogToPeripherals.Remove (eventLogToPeripheral);
									}

									var mf = context.MediaFormats.Where (p => p.PeripheralId == peripheral.PeripheralId).FirstOrDefault ();

									if (mf != null) {
										context.MediaFormats.Remove (mf);
									}

									// A mapping row matches when the peripheral is on either side
									// of the pair.
									var pm = context.PeripheralMappings.Where (p => (p.FromId == peripheral.PeripheralId) || (p.ToId == peripheral.PeripheralId)).FirstOrDefault ();

									if (pm != null) {
										context.PeripheralMappings.Remove (pm);
									}

									var evp = context.EventToPeripherals.Where (p => p.PeripheralId == peripheral.PeripheralId).FirstOrDefault ();

									if (evp != null) {
										context.EventToPeripherals.Remove (evp);
									}

									var dvp = context.DeviceToPeripherals.Where (p => p.PeripheralId == peripheral.PeripheralId).FirstOrDefault ();

									if (dvp != null) {
										context.DeviceToPeripherals.Remove (dvp);
									}


									var externalExec = context.ExternalExecutables.Where (p => p.PeripheralId == peripheral.PeripheralId).FirstOrDefault ();

									if (externalExec != null) {
										context.ExternalExecutables.Remove (externalExec);
									}

									// The peripheral row is marked for deletion only after the
									// rows that point to it.
									context.Peripherals.Remove (peripheral);
								}
							}


							// No SaveChanges has run yet, so this database query still sees every
							// link row of the device. For example, with peripherals 4 and 9
							// attached it returns [4, 9] even though the loop above already marked
							// them as removed.
							var allPIds = context.DeviceToPeripherals.Where (d => d.DeviceId == id).Select (p => p.PeripheralId).ToList ();

							context.EventToPeripherals.RemoveRange (context.EventToPeripherals.Where (p => allPIds.Contains (p.PeripheralId)));
							context.MediaFormats.RemoveRange (context.MediaFormats.Where (p => allPIds.Contains (p.PeripheralId)));
							context.EventLogToPeripherals.RemoveRange (context.EventLogToPeripherals.Where (p => allPIds.Contains (p.PeripheralId)));
							context.PeripheralMappings.RemoveRange (context.PeripheralMappings.Where (p => allPIds.Contains (p.FromId) || allPIds.Contains (p.ToId)));
							// PeripheralId is nullable in ExternalExecutables, so .Value is used
							// to compare it against the id list.
							context.ExternalExecutables.RemoveRange (context.ExternalExecutables.Where (p => allPIds.Contains (p.PeripheralId.Value)));
							// Offline data rows are matched by ClientId equal to the device id,
							// not by a peripheral id.
							context.OfflineDataTables.RemoveRange (context.OfflineDataTables.Where (p => p.ClientId == id));
							context.DeviceToPeripherals.RemoveRange (context.DeviceToPeripherals.Where (p => p.DeviceId == id));

							#endregion


							// The device row is marked for deletion last among the EF-tracked
							// changes; all dependent rows above are already marked.
							context.Devices.Remove (device);

							// ExecuteSqlCommand runs at once, inside the open transaction, instead
							// of waiting for SaveChanges; the device id is bound as parameter @p0.
							context.Database.ExecuteSqlCommand ("DELETE FROM CustomerToDeviceCustom WHERE DeviceId = @p0", id);

							// A DeleteLog row records the device's customer, id, entity type and
							// local deletion time.
							var dltLog = new DeleteLog {
								CustomerId = device.CustomerId,
								EntityId = id,
								EntityType = (int)EntityTypeEnum.Device,
								DeletedDate = DateTime.Now,
							};

							context.DeleteLogs.Add (dltLog);

							// Saves all tracked removals and the log in one call. The finally
							// block then calls SaveChanges again, with nothing left to write, and
							// commits.
							context.SaveChanges ();
							// The finally block runs before this return takes effect, so the
							// commit has happened by the time the caller sees true.
							return true;
						}
					} catch (Exception ex) {
						NLogger.GetLogger (ModuleName.Service).LogError ("Device delete fail on server.");
						NLogger.GetLogger (ModuleName.Service).LogException (ex);
						// Clearing isOk makes the finally block roll back the transaction, which
						// discards the raw SQL delete as well; the method then returns false.
						isOk = false;
					} finally {
						if (isOk) {
							context.SaveChanges ();
							dt.Commit ();
						} else {
							dt.Rollback ();
						}
					}
				}
				return false;
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool RemovePeripheral (long peripheralId)
		{
			bool isOk = true;
			using (var context = CreateContext()) {
				using (var dt = context.Database.BeginTransaction()) {
					try {
						// A missing peripheral sets isOk to false, so the transaction is rolled
						// back and the method returns false.
						var peripheral = context.Peripherals.Find (peripheralId);
						if (peripheral != null) {
							// Delete them before deleting device to avoid CASCADE DELETE of Sqlite
							context.EventLogToPeripherals.RemoveRange (context.EventLogToPeripherals.Where (p => p.PeripheralId == peripheralId));
							context.MediaFormats.RemoveRange (context.MediaFormats.Where (p => p.PeripheralId == peripheralId));
							// Pairs are removed when the peripheral is either the source or the
							// target.
							context.PeripheralMappings.RemoveRange (context.PeripheralMappings.Where (p => (p.FromId == peripheralId) || (p.ToId == peripheralId)));
							context.EventToPeripherals.RemoveRange (context.EventToPeripherals.Where (p => p.PeripheralId == peripheralId));
							context.DeviceToPeripherals.RemoveRange (context.DeviceToPeripherals.Where (p => p.PeripheralId == peripheralId));

							context.ExternalExecutables.RemoveRange (context.ExternalExecutables.Where (p => p.PeripheralId == peripheralId));

							// CustomerId is the constant 1 rather than a value read from the
							// peripheral, and the hardware id is kept as the description.
							var dltLog = new DeleteLog {
								CustomerId = 1,
								EntityId = peripheralId,
								EntityType = (int)EntityTypeEnum.Peripheral,
								Description = peripheral.HardwareId,
								DeletedDate = DateTime.Now,
							};

							context.DeleteLogs.Add (dltLog);

							context.Peripherals.Remove (peripheral);
						} else {
							isOk = false;
						}
					} catch (Exception ex) {
						NLogger.GetLogger (ModuleName.Service).LogError ("Peripheral delete fail on server.");
						NLogger.GetLogger (ModuleName.Service).LogException (ex);
						isOk = false;
					} finally {
						if (isOk) {
							// Unlike RemoveDevice, SaveChanges runs only here, so every removal
							// and the log are written together just before the commit.
							context.SaveChanges ();
							dt.Commit ();
						} else {
							dt.Rollback ();
						}
					}
				}
				return isOk;
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool RemoveAll ()
		{
			using (var context = CreateContext()) {
				// Each statement runs as its own command outside any explicit transaction, in the
				// order shown, so a failure partway leaves the earlier tables already emptied.
				context.Database.ExecuteSqlCommand ("DELETE FROM [GeoLocationToDevice];");
				context.Database.ExecuteSqlCommand ("DELETE FROM [Device];");
				context.Database.ExecuteSqlCommand ("DELETE FROM [Peripheral];");
				context.Database.ExecuteSqlCommand ("DELETE FROM [MediaFormat];");
			}
			// Returns true whenever no command throws; it does not report row counts.
			return true;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public CoreModel.Device GetDevice (long id)
		{
			using (var context = CreateContext()) {
				// Do not get notified of any changes tracked by the context
				context.Configuration.AutoDetectChangesEnabled = false;

				// FirstOrDefault returns null when no device matches, and the method then returns
				// null.
				Device dataObj = context.Devices.Where (d => d.DeviceId == id).FirstOrDefault ();
				if (dataObj != null) {						
					return Mapper.Map<CoreModel.Device> (dataObj);
				}
			}
			return null;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public CoreModel.Device GetDeviceByCode (long customerId, string deviceCode, string mac = null)
		{
			using (var context = CreateContext()) {
				// Looks for an exact match on customer and device code first.
				Device device = context.Devices.Where (d => d.CustomerId == customerId && d.DeviceCode == deviceCode).FirstOrDefault ();

				if (device == null) {
					// Passes the same context, so the fallback lookup and its rename are saved
					// through this method's context.
					device = GetDeviceByTmpCode (customerId, deviceCode, mac, context);
				}

				if (device != null) {
					return Mapper.Map<CoreModel.Device> (device);
				}
			}
			return null;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private Device GetDeviceByTmpCode (long customerId, string deviceCode, string mac, NCheckDbContext context)
		{
			// Stays null when no candidate is found or when any exception occurs, because the
			// catch block swallows every exception.
			Device device = null;
			try {
				if (mac == null) {
					// A null mac becomes an empty prefix, and under StartsWith semantics an empty
					// prefix accepts any code.
					mac = string.Empty;
				}
				string tmpCode = mac;
				string newTmpCode = tmpCode + "_";
				string newTmpCodeCP = deviceCode + "_";
				// A device of the customer matches when its code begins with the mac, equals mac +
				// "_", or equals deviceCode + "_". For example, with deviceCode "ABC" and mac
				// "M1", the codes "M1x" and "ABC_" both match.
				device = context.Devices.Where (d => (d.CustomerId == customerId)
				&& (d.DeviceCode.StartsWith (tmpCode) || d.DeviceCode == newTmpCode || d.DeviceCode == newTmpCodeCP))
					.FirstOrDefault ();
				if (device != null) {
					// The matched device is renamed to the requested code and given Status 2,
					// which is the value GetDeviceCount counts as Enabled. The change is saved at
					// once, so the next exact lookup finds it.
					device.DeviceCode = deviceCode;
					device.Status = 2;
					context.SaveChanges ();
				}
			} catch (Exception) { }
			return device;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public IList<CoreModel.Device> GetRangeById (int startIndex, int count)
		{
			var deviceList = new List<CoreModel.Device> ();
			using (var context = CreateContext()) {
				// A negative start index is clamped to 0.
				if (startIndex < 0) {
					startIndex = 0;
				}
				if (count < 0) {
					// A negative count means no limit.
					count = int.MaxValue;
				}

				// Counts all devices. For example, with 10 rows and startIndex 10 the page query
				// is skipped and an empty list is returned.
				if (context.Devices.Count () > startIndex) {
					// Paging is by ascending DeviceId, so consecutive calls with advancing
					// startIndex give stable, non-overlapping pages.
					deviceList = Mapper
						.Map<List<Device>, List<CoreModel.Device>> (context
						.Devices.OrderBy (p => p.DeviceId)
						.Skip (startIndex).Take (count)
						.ToList ());
				}
			}
			return deviceList;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public IList<CoreModel.Device> GetRangeByCustomerId (long customerId, int startIndex, int count)
		{
			var deviceList = new List<CoreModel.Device> ();
			using (var context = CreateContext()) {
				if (startIndex < 0) {
					startIndex = 0;
				}
				if (count < 0) {
					count = int.MaxValue;
				}

				// The guard counts all devices, not only this customer's, so a start index past
				// the customer's rows still runs the query and yields an empty list.
				if (context.Devices.Count () > startIndex) {
					deviceList = Mapper
						.Map<List<Device>, List<CoreModel.Device>> (context
                        .Devices.OrderBy(p => p.DeviceId).Where(p => p.CustomerId == customerId).Skip(startIndex).Take(count).ToList());
				}
			}
			return deviceList;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public int GetDeviceCount ()
		{
			using (var context = CreateContext()) {
				return context.Devices.Count ();
			}
		}


		[MethodImpl (MethodImplOptions.NoInlining)]
		public int GetDeviceCount (DeviceConnectionStatEnum deviceConnectionStatEnum)
		{
			using (var context = CreateContext()) {
				// Do not get notified of any changes tracked by the context
				context.Configuration.AutoDetectChangesEnabled = false;

				switch (deviceConnectionStatEnum) {
					case DeviceConnectionStatEnum.Enabled:
						// Enabled is stored as Status 2 on the device row.
						return context.Devices.Count (p => p.Status == 2);
					case DeviceConnectionStatEnum.EnabledAndConnected:
						// Connected devices must also be enabled; IsConnected alone is not
						// counted.
						return context.Devices.Count (p => p.Status == 2 && p.IsConnected == true);
					default:
						// Any other enum value is logged and falls through to return 0.
						NLogger.GetLogger (ModuleName.Service).LogError ("Device status is not Supported by Server side." + deviceConnectionStatEnum);
						break;
				}
			}
			return 0;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public int GetPeripheralCount (DeviceConnectionStatEnum deviceConnectionStatEnum)
		{
			using (var context = CreateContext()) {
				// Do not get notified of any changes tracked by the context
				context.Configuration.AutoDetectChangesEnabled = false;

				switch (deviceConnectionStatEnum) {
					case DeviceConnectionStatEnum.Enabled:
						// Peripherals use their Disabled flag for "enabled", unlike devices, which
						// use Status.
						return context.Peripherals.Count (p => p.Disabled == false);
					case DeviceConnectionStatEnum.EnabledAndConnected:
						// "Connected" for a peripheral means its Status equals
						// DeviceStatus.Active.
						return context.Peripherals.Count (p => p.Disabled == false && p.Status == ((long)DeviceStatus.Active));
					default:
						NLogger.GetLogger (ModuleName.Service).LogError ("Device status is not Supported by Server side." + deviceConnectionStatEnum);
						break;
				}
			}
			return 0;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public int GetDeviceCountByCustomerId (long customerId)
		{
			using (var context = CreateContext()) {
				return context.Devices.Count (d => d.CustomerId == customerId);
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool AttachIdPolicies (long deviceId, IList<string> idPolicyNames)
		{
			using (var context = CreateContext()) {


				// Each name adds a new link row without checking for existing ones, and all of
				// them are saved by one SaveChanges.
				foreach (var name in idPolicyNames) {
					var dbObj = new DeviceToIdPolicy { DeviceId = deviceId, IdPolicyName = name };
					context.DeviceToIdPolicies.Add (dbObj);
				}
				context.SaveChanges ();
				return true;
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool DetachIdPolicies (long deviceId, IList<string> idPolicyNames)
		{
			using (var context = CreateContext()) {
				foreach (var name in idPolicyNames) {
					// Single throws when no link or more than one link matches; the exception
					// comes before SaveChanges, so no removal from this call is saved.
					var dbObj = context.DeviceToIdPolicies.Where (p => (p.DeviceId == deviceId) && (p.IdPolicyName == name)).Single ();
					context.DeviceToIdPolicies.Remove (dbObj);
				}
				context.SaveChanges ();
				return true;
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public IList<CoreModel.IdPolicy> GetIdPolicies (long deviceId)
		{
			using (var context = CreateContext()) {
				var polList = new List<CoreModel.IdPolicy> ();
				// The link list is materialised first so the per-link IdPolicies queries below can
				// run on the same context.
				foreach (var policyTmp in context.DeviceToIdPolicies.Where (p => (p.DeviceId == deviceId)).ToList ()) {
					// The IdPolicies table has one row per identification type of a policy, so all
					// rows with the same name are gathered into one CoreModel.IdPolicy.
					var lp = context.IdPolicies.Where (p => p.Name == policyTmp.IdPolicyName).ToList ();

					if (lp.Count > 0) {
						// For example, rows ("P", 1) and ("P", 3) give one policy "P" whose
						// IdTypes are [1, 3]. A link whose name has no rows is skipped.
						var pol = new CoreModel.IdPolicy { Name = lp.First ().Name };

						var il = new List<IdentificationType> (lp.Count);

						foreach (var item in lp) {
							il.Add ((IdentificationType)item.IdentificationType);
						}
						pol.IdTypes = il;

						polList.Add (pol);
					}
				}
				return polList;
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool AttachPeripheral (long deviceId, long peripheralId)
		{
			NLogger.GetLogger (ModuleName.Service).LogInfoMessage (string.Format (@"AttachPeripheral DeviceId {0}, PeripheralId {1}" , deviceId, peripheralId));
			using (var context = CreateContext()) {
				var dbObject = new DeviceToPeripheral { DeviceId = deviceId, PeripheralId = peripheralId };

				// Adds the link only when the pair does not exist yet, so repeated calls leave a
				// single row; either way the method returns true.
				if (context.DeviceToPeripherals.Where (p => (p.DeviceId == deviceId) && (p.PeripheralId == peripheralId)).FirstOrDefault () == null) {
					NLogger.GetLogger (ModuleName.Service).LogInfoMessage (string.Format (@"Add PeripheralDevice DeviceId {0}, PeripheralId {1}", deviceId, peripheralId));
					context.DeviceToPeripherals.Add (dbObject);
					var dbDevice = context.Devices.Where (d => d.DeviceId == deviceId).FirstOrDefault ();
					// Also stamps the device's ModifiedDate so the device records that its
					// peripheral set changed; a missing device makes this line throw before
					// anything is saved.
					dbDevice.ModifiedDate = DateTime.Now;
					var device = Mapper.Map<Device> (dbDevice);
					context.Devices.Attach (device);
					context.Entry (device).State = EntityState.Modified;
					context.SaveChanges ();
				} else {
					return true;
				}
			}
			return true;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool DetachPeripheral (long deviceId, long peripheralId)
		{
			using (var context = CreateContext()) {
				// FirstOrDefault yields null when the pair is not linked, and passing that null to
				// Remove makes the call fail before anything is saved.
				var dbDevice = context.DeviceToPeripherals.Where (p => (p.DeviceId == deviceId) && (p.PeripheralId == peripheralId)).FirstOrDefault ();

				context.DeviceToPeripherals.Remove (dbDevice);
				var dbDevice2 = context.Devices.Where (d => d.DeviceId == deviceId).FirstOrDefault ();
				dbDevice2.ModifiedDate = DateTime.Now;
				var device = Mapper.Map<Device> (dbDevice2);
				context.Devices.Attach (device);
				context.Entry (device).State = EntityState.Modified;
				context.SaveChanges ();
				return true;
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public IList<CoreModel.Peripheral> GetAttachedPeripherals (long deviceId)
		{
			using (var context = CreateContext()) {
				// Do not get notified of any changes tracked by the context
				context.Configuration.AutoDetectChangesEnabled = false;

				IList<CoreModel.Peripheral> devList = new List<CoreModel.Peripheral> ();
				// Each linked peripheral is loaded with Find, one lookup per link, and the list
				// keeps the order of the link rows.
				foreach (var dbDevice2Peripheral in context.DeviceToPeripherals.Where (p => (p.DeviceId == deviceId)).ToList ()) {
					devList.Add (Mapper.Map<CoreModel.Peripheral> (context.Peripherals.Find (dbDevice2Peripheral.PeripheralId)));
				}
				return devList;
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public long GetLastPeripheralId ()
		{
			using (var context = CreateContext()) {
				// Loads every peripheral and takes the last one returned; it throws on an empty
				// table, unlike GetLastMediaFormatId, which returns -1.
				return context.Peripherals.ToList ().Last ().PeripheralId;
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool AddPeripheral (CoreModel.Peripheral peripheral, out long inertedId)
		{
			using (var context = CreateContext()) {
				// The out parameter must be assigned on every path; the real id replaces -1 once
				// SaveChanges has generated it.
				inertedId = -1;

				Peripheral dbObject = Mapper.Map<Peripheral> (peripheral);
				context.Peripherals.Add (dbObject);
				context.SaveChanges ();
				inertedId = dbObject.PeripheralId;
				return true;
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool UpdatePeripheral (CoreModel.Device device, CoreModel.Peripheral peripheral)
		{
			using (var context = CreateContext()) {
				// The tracked row is loaded and changed field by field, so only the listed columns
				// are copied from the incoming peripheral.
				var dbP = context.Peripherals.Where (p => (p.PeripheralId == peripheral.PeripheralId)).FirstOrDefault ();
				if (dbP == null) {
					// Returns false without writing anything when the peripheral id is unknown.
					return false;
				}

				dbP.Disabled = peripheral.Disabled;
				dbP.Capability = (int)peripheral.Capability;
				dbP.Code = peripheral.Code;
				dbP.ConnectedDate = peripheral.ConnectedDate;
				dbP.CurrentMediaFormatId = peripheral.CurrentMediaFormatId;
				dbP.HardwareId = peripheral.HardwareId;
				dbP.ModifiedDate = peripheral.ModifiedDate;
				dbP.SystemId = ((NCheckCustomerwiseEntity)peripheral).SystemId;
				dbP.Name = peripheral.Name;
				dbP.RegisteredDate = peripheral.RegisteredDate;
				dbP.Status = (long)peripheral.Status;
				dbP.IsMirrored = peripheral.IsMirrored;
				context.SaveChanges ();
			}
			return true;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public CoreModel.Peripheral GetPeripheral (long peripheralId)
		{
			using (var context = CreateContext()) {
				var dataObj = context.Peripherals.Where (p => (p.PeripheralId == peripheralId)).FirstOrDefault ();
				if (dataObj != null) {
					return Mapper.Map<CoreModel.Peripheral> (dataObj);
				}
			}
			return null;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public CoreModel.Peripheral GetPeripheralByHardwareId (string hardwareId)
		{
			using (var context = CreateContext()) {
				var dataObj = context.Peripherals.Where (p => (p.HardwareId == hardwareId)).FirstOrDefault ();
				if (dataObj != null) {
					return Mapper.Map<CoreModel.Peripheral> (dataObj);
				}
			}
			return null;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public CoreModel.Peripheral GetPeripheralByDeviceAndHardwareId (long deviceId, string hardwareId)
		{
			using (var context = CreateContext()) {
				// First tries an exact hardware id among the peripherals linked to this device,
				// loading each Peripheral with its link.
				DeviceToPeripheral devperipheral = context.DeviceToPeripherals.Include (i => i.Peripheral).FirstOrDefault (p => p.DeviceId == deviceId && p.Peripheral.HardwareId == hardwareId);
				if (devperipheral != null && devperipheral.Peripheral != null) {
					return Mapper.Map<CoreModel.Peripheral> (devperipheral.Peripheral);
				}
				// Then falls back to a peripheral whose stored hardware id starts with the given
				// one, but not for CommInterface 4. A match is renamed to the exact id and saved,
				// so the exact lookup succeeds next time; for example, a stored "H1_X" queried as
				// "H1" becomes "H1".
				devperipheral = context.DeviceToPeripherals.Include (i => i.Peripheral).FirstOrDefault (p => p.DeviceId == deviceId && p.Peripheral.HardwareId.StartsWith (hardwareId));
				if (devperipheral != null && devperipheral.Peripheral != null && devperipheral.Peripheral.CommInterface != 4) {
					devperipheral.Peripheral.HardwareId = hardwareId;
					context.SaveChanges ();
					return Mapper.Map<CoreModel.Peripheral> (devperipheral.Peripheral);
				}
			}
			return null;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public CoreModel.Peripheral GetDeviceBySerialPort (long deviceId, int comPort)
		{
			using (var context = CreateContext()) {
				// Matches a CommInterface 1 peripheral on this device whose CurrentMediaFormatId
				// equals the port number; the port is widened to long for the comparison.
				DeviceToPeripheral devperipheral = context.DeviceToPeripherals.Include (i => i.Peripheral).FirstOrDefault (p => p.DeviceId == deviceId && p.Peripheral.CommInterface == 1 && p.Peripheral.CurrentMediaFormatId == (long)(comPort));
				if (devperipheral != null) {
					return Mapper.Map<CoreModel.Peripheral> (devperipheral.Peripheral);
				}
			}
			return null;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public CoreModel.Peripheral GetPeripheralByHardwareId (string hardwareId, string mac)
		{
			using (var context = CreateContext()) {
				var dataObj = context.Peripherals.Where (p => (p.HardwareId == hardwareId)).FirstOrDefault ();
				if (dataObj == null) {
					// Without a mac, the fallback simply repeats the exact lookup with the same
					// id.
					var tmpString = hardwareId;
					if (mac != null) {
						var tmp = string.Format (@"_{0}", mac);
						// Removes "_" + mac wherever it occurs. For example, hardware id "H1_AA"
						// with mac "AA" becomes "H1".
						tmpString = hardwareId.Replace (tmp, string.Empty);
					}
					dataObj = context.Peripherals.Where (p => (p.HardwareId == tmpString)).FirstOrDefault ();
					if (dataObj != null) {
						// A row found under the stripped id is renamed to the full id and saved,
						// so later exact lookups find it.
						dataObj.HardwareId = hardwareId;
						context.SaveChanges ();
					}
				}

				if (dataObj != null) {
					return Mapper.Map<CoreModel.Peripheral> (dataObj);
				}
			}
			return null;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool HasPeripheral (long peripheralId)
		{
			using (var context = CreateContext()) {
				// Do not get notified of any changes tracked by the context
				context.Configuration.AutoDetectChangesEnabled = false;

				var dataObj = context.Peripherals.Where (p => (p.PeripheralId == peripheralId)).FirstOrDefault ();
				return dataObj != null;
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public long GetLastMediaFormatId ()
		{
			using (var context = CreateContext()) {
				// Orders by id descending and takes the top row, so it returns the highest id, or
				// -1 when there are no media formats.
				MediaFormat format = context.MediaFormats.OrderByDescending (f => f.MediaFormatId).FirstOrDefault ();
				if (format != null) {
					return format.MediaFormatId;
				}
			}
			return -1;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool AddMediaFormat (CoreModel.MediaFormat format)
		{
			using (var context = CreateContext()) {
				context.MediaFormats.Add (Mapper.Map<MediaFormat> (format));
				context.SaveChanges ();
				return true;
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public CoreModel.MediaFormat GetMediaFormat (long formatId)
		{
			using (var context = CreateContext()) {
				var mFormat = context.MediaFormats.Where (m => m.MediaFormatId == formatId).FirstOrDefault ();
				if (mFormat != null) {
					return Mapper.Map<CoreModel.MediaFormat> (mFormat);
				}
			}
			return null;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool RemoveMediaFormat (long formatId)
		{
			using (var context = CreateContext()) {
				var mFormat = context.MediaFormats.Where (m => m.MediaFormatId == formatId).FirstOrDefault ();
				// Returns false without saving when the format does not exist.
				if (mFormat != null) {
					context.MediaFormats.Remove (mFormat);
					context.SaveChanges ();
					return true;
				}
			}
			return false;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public IList<CoreModel.MediaFormat> GetMediaFormats (long peripheralId)
		{
			using (var context = CreateContext()) {
				return Mapper
					.Map<List<MediaFormat>, List<CoreModel.MediaFormat>> (context
					.MediaFormats
					.Where (m => m.PeripheralId == peripheralId).ToList ());
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool AttachUserGroups (long deviceId, IList<long> userGroupIds)
		{
			using (var context = CreateContext()) {
				// One link row is added per group id, with no duplicate check; all of them are
				// saved by one SaveChanges.
				foreach (var userGroupId in userGroupIds) {
					context.DeviceToUserGroups
						.Add (new DeviceToUserGroup {
							DeviceId = deviceId,
							UserGroupId = userGroupId
						});
				}
				context.SaveChanges ();
				return true;
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool DetachUserGroups (long deviceId, IList<long> userGroupIds)
		{
			using (var context = CreateContext()) {
				foreach (var userGroupId in userGroupIds) {
					// Single throws when the link is missing or duplicated, and nothing from this
					// call is saved in that case.
					var dbDevice2UserGroup = context.DeviceToUserGroups
						.Where (p => (p.UserGroupId == userGroupId) && (p.DeviceId == deviceId)).Single ();

					context.DeviceToUserGroups.Remove (dbDevice2UserGroup);
				}
				context.SaveChanges ();
				return true;
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public IList<CoreModel.UserGroup> GetAttachedUserGroups (long deviceId)
		{
			var list = new List<CoreModel.UserGroup> ();

			using (var context = CreateContext()) {
				foreach (var dbuserGroup in context.DeviceToUserGroups.Where (p => (p.DeviceId == deviceId)).ToList ()) {
					// Each linked group is loaded by Find, one lookup per link row.
					var userGroup = Mapper.Map<CoreModel.UserGroup> (context.UserGroups.Find (dbuserGroup.UserGroupId));
					list.Add (userGroup);
				}
				return list;
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public IList<CoreModel.UserGroup> GetAttachedUserGroups (long deviceId, UserGroupRole role)
		{
			var list = new List<CoreModel.UserGroup> ();

			using (var context = CreateContext()) {
				foreach (var deviceToUserGroupTmp in context.DeviceToUserGroups.Where (p => (p.DeviceId == deviceId)).ToList ()) {
					// Links whose group does not have the requested role are skipped, since
					// FirstOrDefault returns null for them.
					var dbUserGroup = context.UserGroups.Where (p => (p.UserGroupId == deviceToUserGroupTmp.UserGroupId) && (p.UserGroupRole == ((long)role))).FirstOrDefault ();

					if (dbUserGroup != null) {
						var userGroup = Mapper.Map<CoreModel.UserGroup> (dbUserGroup);
						list.Add (userGroup);
					}
				}

				return list;
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public IList<CoreModel.CustomerToDeviceCustom> GetCustomerToDeviceCustomFields (long customerId)
		{
			using (var context = CreateContext()) {
				return Mapper.Map<List<CustomerToDeviceCustom>, List<CoreModel.CustomerToDeviceCustom>> (
					context.CustomerToDeviceCustoms
					.Where (c => c.CustomerId == customerId).ToList ());
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public IList<CoreModel.Device> GetCustomerDeviceList (long id)
		{
			var deviceList = new List<CoreModel.Device> ();
			using (var context = CreateContext()) {
				deviceList = Mapper
					.Map<List<Device>, List<CoreModel.Device>> (context
					.Devices
					.Where (device => device.CustomerId == id).ToList ());
			}
			return deviceList;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public void SetDeviceConnected (long deviceId, bool isActive)
		{
			using (var context = CreateContext()) {
				// An unknown device id leaves the method without any change.
				var dbDevice = context.Devices.Where (p => (p.DeviceId == deviceId))
					.FirstOrDefault ();

				if (dbDevice != null) {
					dbDevice.IsConnected = isActive;
					dbDevice.ModifiedDate = DateTime.Now;

					// Peripherals are loaded together with their link rows so their status can be
					// changed in the same save.
					var dbDevPeripheralList = context
						.DeviceToPeripherals
						.Include (i => i.Peripheral)
						.Where (p => (p.DeviceId == deviceId)).ToList ();

					foreach (var dbDeviceToPeripheral in dbDevPeripheralList) {
						// Every peripheral attached to the device is set to Blocked whatever
						// isActive is, and gets a new ModifiedDate.
						dbDeviceToPeripheral.Peripheral.Status = (long)DeviceStatus.Blocked;
						dbDeviceToPeripheral.Peripheral.ModifiedDate = DateTime.Now;
					}
					context.SaveChanges ();
				}
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public void DisconnectAllPeripherals ()
		{
			using (var context = CreateContext()) {
				// Enumerating the set loads and tracks every device and then every peripheral; the
				// changed flags are written by one SaveChanges at the end.
				foreach (var device in context.Devices) {
					device.IsConnected = false;
				}

				foreach (var p in context.Peripherals) {
					p.Status = ((long)DeviceStatus.Blocked);
				}

				context.SaveChanges ();
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool AddIdPolicy (long deviceId, string idPolicyName)
		{
			using (var context = CreateContext()) {
				var dbObject = new DeviceToIdPolicy {
					DeviceId = deviceId,
					IdPolicyName = idPolicyName
				};
				// Adds a single link without checking for an existing one, like AttachIdPolicies
				// with one name.
				context.DeviceToIdPolicies.Add (dbObject);
				context.SaveChanges ();
				return true;
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool DetachIdPolicy (long deviceId, string idPolicyName)
		{
			using (var context = CreateContext()) {
				// Single throws when zero or several links match, so a missing link ends in an
				// exception; the false return below is only reached if no match returns null.
				var policy = context.DeviceToIdPolicies.Single (p => (p.DeviceId == deviceId) && (p.IdPolicyName == idPolicyName));
				if (policy != null) {
					context.DeviceToIdPolicies.Remove (policy);
					context.SaveChanges ();
					return true;
				}
			}
			return false;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool AttachDeviceToUser (long userId, long deviceId)
		{
			using (var context = CreateContext()) {
				// Adds the link only when it does not exist yet, returning true for a new link and
				// false when it was already there.
				if (context.UserToDevices
					.FirstOrDefault (i => i.DeviceId == deviceId && i.UserId == userId) == null) {
					var userTodevice = new UserToDevice {
						UserId = userId,
						DeviceId = deviceId
					};
					context.UserToDevices.Add (userTodevice);
					context.SaveChanges ();
					return true;
				}
			}

			return false;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool IsDeviceAttachedForUser (long userId, long deviceId)
		{
			using (var context = CreateContext()) {
				// Do not get notified of any changes tracked by the context
				context.Configuration.AutoDetectChangesEnabled = false;

				if (context.UserToDevices
					.FirstOrDefault (i => i.UserId == userId && i.DeviceId == deviceId) != null)
					return true;
			}
			return false;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool PutPeripheralPair (PeripheralPair peripheral, out long id)
		{
			using (var context = CreateContext()) {
				// A pair is identified by its FromId and ToId. An existing mapping is reused, so
				// repeated calls return the same MappingId and the method always returns true.
				var dbObj = context
					.PeripheralMappings.FirstOrDefault (p => (p.FromId == peripheral.FromDeviceId)
				&& (p.ToId == peripheral.ToDeviceId));

				if (dbObj == null) {
					dbObj = Mapper.Map<PeripheralMapping> (peripheral);
					context.PeripheralMappings.Add (dbObj);
					context.SaveChanges ();
					id = dbObj.MappingId;
				} else {
					id = dbObj.MappingId;
				}
			}
			return true;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public IList<PeripheralPair> GetPairedPeripherals (long id)
		{
			var list = new List<PeripheralPair> ();
			using (var context = CreateContext()) {
				// Do not get notified of any changes tracked by the context
				context.Configuration.AutoDetectChangesEnabled = false;

				// Both navigation properties of each mapping are loaded, so the two peripheral
				// names are available without further queries.
				var dbPeripheralPairList = context
					.PeripheralMappings
					.Include (d => d.Peripheral)
					.Include (d => d.Peripheral1)
					.Where (p => p.DeviceId == id)
					.ToList ();

				foreach (var peripheralPairTmp in dbPeripheralPairList) {
					var p = Mapper.Map<PeripheralPair> (peripheralPairTmp);
					// The name whose peripheral id equals FromId becomes the From name, and the
					// other navigation supplies it otherwise. For example, with Peripheral id 5,
					// Peripheral1 id 7 and FromId 7, the From name is Peripheral1.Name and the To
					// name is Peripheral.Name.
					p.FromPeripheralName = peripheralPairTmp.FromId == peripheralPairTmp.Peripheral.PeripheralId
						? peripheralPairTmp.Peripheral.Name : peripheralPairTmp.Peripheral1.Name;
					p.ToPeripheralName = peripheralPairTmp.ToId == peripheralPairTmp.Peripheral.PeripheralId
						? peripheralPairTmp.Peripheral.Name : peripheralPairTmp.Peripheral1.Name;
					list.Add (p);
				}
			}
			return list;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool RemovePairedPeripheral (long id)
		{
			using (var context = CreateContext()) {
				// Device is loaded together with the mapping because the delete log needs the
				// device's CustomerId.
				var dbObj = context.PeripheralMappings.Include ("Device").FirstOrDefault (p => p.MappingId == id);
				if (dbObj != null) {
					// The log entry and the mapping removal are written by the same SaveChanges,
					// so both persist or neither does.
					var dltLog = new DeleteLog {
						CustomerId = dbObj.Device.CustomerId,
						EntityId = dbObj.MappingId,
						EntityType = (int)EntityTypeEnum.PeripheralMapping,
						DeletedDate = DateTime.Now,
					};

					context.DeleteLogs.Add (dltLog);

					context.PeripheralMappings.Remove (dbObj);
					context.SaveChanges ();
					return true;
				}
			}
			return false;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool IsPairedPeripheral (long pId)
		{
			using (var context = CreateContext()) {
				var dbObj = context
					.PeripheralMappings.FirstOrDefault (p => ((p.FromId == pId) || (p.ToId == pId)));

				if (dbObj != null) {
					return true;
				}
			}
			return false;
		}
	}
}

/*
 * Forwards each administrator operation to the service channel held in _channel, one method per
 * operation, and every method follows the same sequence. Each call opens an OperationContextScope
 * on the channel and takes a reader lock on _channelLock, bounded by _channelLockTimeout. It then
 * runs ValidateChannel, writes an outgoing HTTP header built from the shared _uname and _pwd
 * fields, and invokes the matching channel method with its arguments unchanged. The reader lock is
 * released in a finally block before the scope is disposed. Exceptions from any step go to
 * HandleException together with the pre-built result, except in SetImageLogPath, which discards
 * them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ServiceModel.Web;
using System.ServiceModel;

using NCheck.Core.Services;

using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Utility;

namespace NCheck.Infastructure.Proxies
{
	public partial class AdministratorHostProxy : ProxyBase, IAdministratorService
	{
		#region IAdministratorService Members

		/// <summary>
		/// Takes the customer id as given and returns whatever result the channel produces. The
		/// steps inside are the template that every other method in this class repeats, so a change
		/// to the locking, the header or the error handling has to be made in each copy.
		/// </summary>
		public NCheckServiceReturnValueBool GetUseSeperatePasswordForWebUi(string customerId)
		{
			// Created before the try block so that a result object exists to hand to
			// HandleException and to return, even when the scope, the lock or the remote call
			// throws before anything is assigned.
			NCheckServiceReturnValueBool result = new NCheckServiceReturnValueBool();
			try
			{
				// The scope makes this channel's operation context current on this thread, which
				// gives WebOperationContext.Current an OutgoingRequest to write to. A header set
				// outside the scope would not be attached to this call. Disposing the scope at the
				// end of the using block restores the previous context.
				using (System.ServiceModel.OperationContextScope ocs = new System.ServiceModel.OperationContextScope((IContextChannel)_channel))
				{
					// ReaderWriterLock lets any number of readers hold the lock together, so
					// concurrent proxy calls do not block each other here. If the timeout expires,
					// this throws before the inner try is entered, so the finally block does not
					// run and the exception goes straight to the outer catch.
					_channelLock.AcquireReaderLock(_channelLockTimeout);
					try
					{
						// Runs while the reader lock is held, so no holder of the writer lock can
						// run between this check and the channel call below.
						ValidateChannel();
						// The header value is rebuilt on each call from _uname and _pwd,
						// so a change to either field takes effect on the next call. The formatted
						// pair is UTF-8 encoded before Base64. ASCII characters take one byte each
						// and other characters take two to four. Every 3 bytes become 4 Base64
						// characters, so a 10-byte string becomes 16 characters including padding.
						System.ServiceModel.Web.WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
						// The header must already be set when this runs, because outgoing headers
						// are taken from the current operation context when the request is sent.
						// The returned object replaces the default result, so on success the
						// caller gets the channel's instance, not the one created above.
						result = _channel.GetUseSeperatePasswordForWebUi(customerId);
					}
					finally
					{
						// Checking IsReaderLockHeld first avoids calling ReleaseReaderLock on a
						// thread that holds no reader lock, which ReaderWriterLock answers with an
						// exception.
						if (_channelLock.IsReaderLockHeld)
							_channelLock.ReleaseReaderLock();
					}
				}
			}
			catch (Exception ex)
			{
				// Receives the same object that is returned below. When the call fails, result is
				// still the default instance from the top of the method, because the assignment
				// from the channel never completed.
				HandleException(ex, result);
			}

			return result;
		}

		/// <summary>
		/// Same sequence as the getter above. The boolean argument is forwarded unchanged, and a
		/// plain NCheckServiceReturnValue is returned rather than a typed one.
		/// </summary>
		public NCheckServiceReturnValue SetUseSeperatePasswordForWebUi(string customerId, bool value)
		{
			NCheckServiceReturnValue result = new NCheckServiceReturnValue();
			try
			{
				using (System.ServiceModel.OperationContextScope ocs = new System.ServiceModel.OperationContextScope((IContextChannel)_channel))
				{
					_channelLock.AcquireReaderLock(_channelLockTimeout);
					try
					{
						ValidateChannel();
						System.ServiceModel.Web.WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
						result = _channel.SetUseSeperatePasswordForWebUi(customerId, value);
					}
					finally
					{
						if (_channelLock.IsReaderLockHeld)
							_channelLock.ReleaseReaderLock();
					}
				}
			}
			catch (Exception ex)
			{
				HandleException(ex, result);
			}

			return result;
		}

		/// <summary>
		/// Read-only query forwarded with the customer id alone. The channel's
		/// NCheckServiceReturnValueBool is returned as it comes back.
		/// </summary>
		public NCheckServiceReturnValueBool GetHasSeperatePasswordForWebUi(string customerId)
		{
			NCheckServiceReturnValueBool result = new NCheckServiceReturnValueBool();
			try
			{
				using (System.ServiceModel.OperationContextScope ocs = new System.ServiceModel.OperationContextScope((IContextChannel)_channel))
				{
					_channelLock.AcquireReaderLock(_channelLockTimeout);
					try
					{
						ValidateChannel();
						System.ServiceModel.Web.WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
						result = _channel.GetHasSeperatePasswordForWebUi(customerId);
					}
					finally
					{
						if (_channelLock.IsReaderLockHeld)
							_channelLock.ReleaseReaderLock();
					}
				}
			}
			catch (Exception ex)
			{
				HandleException(ex, result);
			}

			return result;
		}

		/// <summary>
		/// Nothing here checks the customer id for null or empty, so such values reach the channel
		/// unchanged.
		/// </summary>
		public NCheckServiceReturnValue DetachWebUiPassword(string customerId)
		{
			NCheckServiceReturnValue result = new NCheckServiceReturnValue();
			try
			{
				using (System.ServiceModel.OperationContextScope ocs = new System.ServiceModel.OperationContextScope((IContextChannel)_channel))
				{
					_channelLock.AcquireReaderLock(_channelLockTimeout);
					try
					{
						ValidateChannel();
						System.ServiceModel.Web.WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
						result = _channel.DetachWebUiPassword(customerId);
					}
					finally
					{
						if (_channelLock.IsReaderLockHeld)
							_channelLock.ReleaseReaderLock();
					}
				}
			}
			catch (Exception ex)
			{
				HandleException(ex, result);
			}

			return result;
		}

		/// <summary>
		/// Returns the channel's string result. If any step throws, the default
		/// NCheckServiceReturnValueString created below is returned instead.
		/// </summary>
		public NCheckServiceReturnValueString GetDatabaseVersion(string customerId)
		{
			NCheckServiceReturnValueString result = new NCheckServiceReturnValueString();
			try
			{
				using (System.ServiceModel.OperationContextScope ocs = new System.ServiceModel.OperationContextScope((IContextChannel)_channel))
				{
					_channelLock.AcquireReaderLock(_channelLockTimeout);
					try
					{
						ValidateChannel();
						System.ServiceModel.Web.WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
						result = _channel.GetDatabaseVersion(customerId);
					}
					finally
					{
						if (_channelLock.IsReaderLockHeld)
							_channelLock.ReleaseReaderLock();
					}
				}
			}
			catch (Exception ex)
			{
				HandleException(ex, result);
			}

			return result;
		}

		/// <summary>
		/// Identical in shape to GetDatabaseVersion; only the channel method called differs.
		/// </summary>
		public NCheckServiceReturnValueString GetDatabaseGuid(string customerId)
		{
			NCheckServiceReturnValueString result = new NCheckServiceReturnValueString();
			try
			{
				using (System.ServiceModel.OperationContextScope ocs = new System.ServiceModel.OperationContextScope((IContextChannel)_channel))
				{
					_channelLock.AcquireReaderLock(_channelLockTimeout);
					try
					{
						ValidateChannel();
						System.ServiceModel.Web.WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
						result = _channel.GetDatabaseGuid(customerId);
					}
					finally
					{
						if (_channelLock.IsReaderLockHeld)
							_channelLock.ReleaseReaderLock();
					}
				}
			}
			catch (Exception ex)
			{
				HandleException(ex, result);
			}

			return result;
		}

		/// <summary>
		/// The customer id is the only input, and the channel's int-typed result is returned
		/// unchanged on success.
		/// </summary>
		public NCheckServiceReturnValueInt DeleteAllUsers(string customerId)
		{
			NCheckServiceReturnValueInt result = new NCheckServiceReturnValueInt();
			try
			{
				using (System.ServiceModel.OperationContextScope ocs = new System.ServiceModel.OperationContextScope((IContextChannel)_channel))
				{
					_channelLock.AcquireReaderLock(_channelLockTimeout);
					try
					{
						ValidateChannel();
						System.ServiceModel.Web.WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
						result = _channel.DeleteAllUsers(customerId);
					}
					finally
					{
						if (_channelLock.IsReaderLockHeld)
							_channelLock.ReleaseReaderLock();
					}
				}
			}
			catch (Exception ex)
			{
				HandleException(ex, result);
			}

			return result;
		}

		/// <summary>
		/// Same single-argument pattern as DeleteAllUsers, returning an
		/// NCheckServiceReturnValueInt.
		/// </summary>
		public NCheckServiceReturnValueInt DeleteAllIdentificationRecords(string customerId)
		{
			NCheckServiceReturnValueInt result = new NCheckServiceReturnValueInt();
			try
			{
				using (System.ServiceModel.OperationContextScope ocs = new System.ServiceModel.OperationContextScope((IContextChannel)_channel))
				{
					_channelLock.AcquireReaderLock(_channelLockTimeout);
					try
					{
						ValidateChannel();
						System.ServiceModel.Web.WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
						result = _channel.DeleteAllIdentificationRecords(customerId);
					}
					finally
					{
						if (_channelLock.IsReaderLockHeld)
							_channelLock.ReleaseReaderLock();
					}
				}
			}
			catch (Exception ex)
			{
				HandleException(ex, result);
			}

			return result;
		}

		/// <summary>
		/// Unlike most methods in this class, this takes no customer id. The guid string is passed
		/// through without parsing, so its format is not checked here.
		/// </summary>
		public NCheckServiceReturnValue SetDatabaseGuid(string guid)
		{
			NCheckServiceReturnValue result = new NCheckServiceReturnValue();
			try
			{
				using (System.ServiceModel.OperationContextScope ocs = new System.ServiceModel.OperationContextScope((IContextChannel)_channel))
				{
					_channelLock.AcquireReaderLock(_channelLockTimeout);
					try
					{
						ValidateChannel();
						System.ServiceModel.Web.WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
						result = _channel.SetDatabaseGuid(guid);
					}
					finally
					{
						if (_channelLock.IsReaderLockHeld)
							_channelLock.ReleaseReaderLock();
					}
				}
			}
			catch (Exception ex)
			{
				HandleException(ex, result);
			}

			return result;
		}

		#endregion

		#region IAdministratorService Members


		/// <summary>
		/// The DateTime is passed with its Kind and time of day untouched. For example, a value of
		/// 14:30 on some day reaches the channel with 14:30 still set, because this proxy does not
		/// truncate it to a date.
		/// </summary>
		public NCheckServiceReturnValueBool ReArrangeDay(string customerId, string userId, DateTime day)
		{
			NCheckServiceReturnValueBool result = new NCheckServiceReturnValueBool();
			try
			{
				using (System.ServiceModel.OperationContextScope ocs = new System.ServiceModel.OperationContextScope((IContextChannel)_channel))
				{
					_channelLock.AcquireReaderLock(_channelLockTimeout);
					try
					{
						ValidateChannel();
						System.ServiceModel.Web.WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
						result = _channel.ReArrangeDay(customerId, userId, day);
					}
					finally
					{
						if (_channelLock.IsReaderLockHeld)
							_channelLock.ReleaseReaderLock();
					}
				}
			}
			catch (Exception ex)
			{
				HandleException(ex, result);
			}

			return result;
		}

		/// <summary>
		/// The ids here are long values, while neighbouring methods take strings.
		/// </summary>
		public NCheckServiceReturnValue<List<GeoLocation>> LoadRestrictedLocations(long customerId, long userGroupId, long userId)
		{
			// Built empty up front so that a failure returns this object rather than null.
			NCheckServiceReturnValue<List<GeoLocation>> result = new NCheckServiceReturnValue<List<GeoLocation>>();
			try
			{
				using (System.ServiceModel.OperationContextScope ocs = new System.ServiceModel.OperationContextScope((IContextChannel)_channel))
				{
					_channelLock.AcquireReaderLock(_channelLockTimeout);
					try
					{
						ValidateChannel();
						System.ServiceModel.Web.WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
						result = _channel.LoadRestrictedLocations(customerId, userGroupId, userId);
					}
					finally
					{
						if (_channelLock.IsReaderLockHeld)
							_channelLock.ReleaseReaderLock();
					}
				}
			}
			catch (Exception ex)
			{
				HandleException(ex, result);
			}

			return result;
		}

		/// <summary>
		/// Forwards only the string customer id and returns the channel's list result as it is.
		/// </summary>
		public NCheckServiceReturnValue<List<GeoLocationHistoryImpl>> LoadLocationsFromHistory(string customerId)
		{
			NCheckServiceReturnValue<List<GeoLocationHistoryImpl>> result = new NCheckServiceReturnValue<List<GeoLocationHistoryImpl>>();
			try
			{
				using (System.ServiceModel.OperationContextScope ocs = new System.ServiceModel.OperationContextScope((IContextChannel)_channel))
				{
					_channelLock.AcquireReaderLock(_channelLockTimeout);
					try
					{
						ValidateChannel();
						System.ServiceModel.Web.WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
						result = _channel.LoadLocationsFromHistory(customerId);
					}
					finally
					{
						if (_channelLock.IsReaderLockHeld)
							_channelLock.ReleaseReaderLock();
					}
				}
			}
			catch (Exception ex)
			{
				HandleException(ex, result);
			}

			return result;
		}

		/// <summary>
		/// The locationIds list is handed to the channel without a null or empty check, so an empty
		/// list or null is forwarded just as a populated one is.
		/// </summary>
		public NCheckServiceReturnValueBool AttachLocationRestrictionsFromHistory(long customerId, long userGroupId, long userId, IList<GeoLocation> locationIds)
		{
			NCheckServiceReturnValueBool result = new NCheckServiceReturnValueBool();
			try
			{
				using (System.ServiceModel.OperationContextScope ocs = new System.ServiceModel.OperationContextScope((IContextChannel)_channel))
				{
					_channelLock.AcquireReaderLock(_channelLockTimeout);
					try
					{
						ValidateChannel();
						System.ServiceModel.Web.WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
						result = _channel.AttachLocationRestrictionsFromHistory(customerId, userGroupId, userId, locationIds);
					}
					finally
					{
						if (_channelLock.IsReaderLockHeld)
							_channelLock.ReleaseReaderLock();
					}
				}
			}
			catch (Exception ex)
			{
				HandleException(ex, result);
			}

			return result;
		}

        /// <summary>
        /// Mixes a string customer id with long group, user and location ids. All four are
        /// forwarded in the order they arrive.
        /// </summary>
        public NCheckServiceReturnValueBool RemoveRestrictedLocations(string customerId, long userGroupId, long userId, long locationId)
		{
            NCheckServiceReturnValueBool result = new NCheckServiceReturnValueBool();
			try
			{
				using (System.ServiceModel.OperationContextScope ocs = new System.ServiceModel.OperationContextScope((IContextChannel)_channel))
				{
					_channelLock.AcquireReaderLock(_channelLockTimeout);
					try
					{
						ValidateChannel();
						System.ServiceModel.Web.WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
                        result = _channel.RemoveRestrictedLocations(customerId, userGroupId, userId, locationId);
					}
					finally
					{
						if (_channelLock.IsReaderLockHeld)
							_channelLock.ReleaseReaderLock();
					}
				}
			}
			catch (Exception ex)
			{
				HandleException(ex, result);
			}

			return result;
		}

		#endregion

		/// <summary>
		/// Returns void and its catch block is empty, so any failure, including a lock timeout or a
		/// failed remote call, ends silently. The caller cannot tell whether the path was applied.
		/// </summary>
		public void SetImageLogPath(string logImagesPath)
		{
			try
			{
				using (System.ServiceModel.OperationContextScope ocs = new System.ServiceModel.OperationContextScope((IContextChannel)_channel))
				{
					_channelLock.AcquireReaderLock(_channelLockTimeout);
					try
					{
						ValidateChannel();
						System.ServiceModel.Web.WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
						// The channel call has no return value to capture, so unlike the other
						// methods nothing is assigned here.
						_channel.SetImageLogPath(logImagesPath);
					}
					finally
					{
						if (_channelLock.IsReaderLockHeld)
							_channelLock.ReleaseReaderLock();
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Here exceptions are recorded on the result through HandleException, so on failure the
		/// caller receives the result with the error set.
		/// </summary>
		public NCheckServiceReturnValueBool AttachUserGroupToShiftByName(string customerId, string taskName, string userGroup, string sheduleString)
		{
			// All four strings, including the schedule text, pass to the channel unchanged. This
			// proxy does not parse sheduleString.
			NCheckServiceReturnValueBool result = new NCheckServiceReturnValueBool();
			try
			{
				using (System.ServiceModel.OperationContextScope ocs = new System.ServiceModel.OperationContextScope((IContextChannel)_channel))
				{
					_channelLock.AcquireReaderLock(_channelLockTimeout);
					try
					{
						ValidateChannel();
						System.ServiceModel.Web.WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
						result = _channel.AttachUserGroupToShiftByName(customerId, taskName, userGroup, sheduleString);
					}
					finally
					{
						if (_channelLock.IsReaderLockHeld)
							_channelLock.ReleaseReaderLock();
					}
				}
			}
			catch (Exception ex)
			{
				HandleException(ex, result);
			}
			// This is the service result on success, or the instance HandleException filled in if anything threw.
			return result;
		}


        /// <summary>
        /// Twelve arguments are forwarded in declaration order. startIndex, count, earlyArrivalMax
        /// and lateDepartureMax get no range checks here, so a negative count or an end earlier
        /// than start reaches the channel as given.
        /// </summary>
        public NCheckServiceReturnValue<IList<UserProductivityDetailsView>> GetProductivityReport(string customerId, string taskId, string userId, string userGroupId, 
            DateTime start, DateTime end, int startIndex, int count, long earlyArrivalMax, long lateDepartureMax, bool isFlexibleHour, 
            int averageBy)
        {
            // If the call throws, this default instance is returned with the error recorded by
            // HandleException.
            NCheckServiceReturnValue<IList<UserProductivityDetailsView>> result = new NCheckServiceReturnValue<IList<UserProductivityDetailsView>>();
            try
            {
                using (System.ServiceModel.OperationContextScope ocs = new System.ServiceModel.OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        System.ServiceModel.Web.WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
                        // The whole argument list is passed in one call, so the remote side
                        // receives every filter at once.
                        result = _channel.GetProductivityReport(customerId, taskId, userId, userGroupId, start, end, startIndex, count, earlyArrivalMax, lateDepartureMax, isFlexibleHour, averageBy);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, result);
            }

            return result;
        }

        /// <summary>
        /// As in GetProductivityReport, on failure the exception is recorded on the result
        /// through HandleException.
        /// </summary>
        public NCheckServiceReturnValue<List<GeoLocation>> LoadAllRestrictedLocationsForUser(string customerId, string userId, string deviceCode)
        {
            // Built before the try so that the return below always has a non-null object.
            NCheckServiceReturnValue<List<GeoLocation>> result = new NCheckServiceReturnValue<List<GeoLocation>>();
            try
            {
                using (System.ServiceModel.OperationContextScope ocs = new System.ServiceModel.OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        System.ServiceModel.Web.WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
                        // deviceCode is passed as the third argument, after customerId and userId,
                        // matching this method's own parameter order.
                        result = _channel.LoadAllRestrictedLocationsForUser(customerId, userId, deviceCode);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, result);
            }

            return result;
        }
    }
}

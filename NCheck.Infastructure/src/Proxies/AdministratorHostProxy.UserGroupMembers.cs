/*
 * Forwards user group membership, user lookup, uniqueness check, task schedule and PutUser
 * requests from IAdministratorService to the remote _channel, with one method per operation. Every
 * method follows the same order: create an empty result of its return type, open an
 * OperationContextScope on _channel, take a reader lock on _channelLock, run ValidateChannel,
 * write a request header built from _uname and _pwd, then make the call and return what the
 * service sent back. Any exception on that path goes to HandleException together with the empty
 * result, and that result is then returned. The fields _channel, _channelLock,
 * _channelLockTimeout, _uname and _pwd are shared by all the methods.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Text;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Core.Services;
using PEcZlC823RSBllf3NM;

namespace NCheck.Infastructure.Proxies
{
	public partial class AdministratorHostProxy : ProxyBase, IAdministratorService
	{
		/// <summary>
		/// Passes userGroupId to the service unchanged and returns the service's wrapper as is. On
		/// any failure it returns the locally created result after handing it to HandleException.
		/// </summary>
		public NCheckServiceReturnValue<IList<IdPolicy>> GetAttachedIdPoliciesToUserGroup(string userGroupId)
		{
			// Created before the try so the catch block has an object of the right return type to
			// give HandleException and return. When the call succeeds, this instance is replaced
			// by the service's return value.
			NCheckServiceReturnValue<IList<IdPolicy>> result = new NCheckServiceReturnValue<IList<IdPolicy>>();
			try
			{
				// The scope makes a new operation context current for this thread, so the header
				// set below is attached only to the single call made inside it. Disposing the
				// scope at the end of the using block restores the previous context. The cast
				// throws if _channel is not an IContextChannel, and the catch below then handles
				// that exception.
				using (new OperationContextScope((IContextChannel)_channel))
				{
					// Reader locks on a ReaderWriterLock are shared, so concurrent calls through
					// this proxy do not wait for each other; only a holder of the writer lock on
					// _channelLock blocks them. If the lock is not granted within
					// _channelLockTimeout, AcquireReaderLock throws an ApplicationException. That
					// exception skips the inner try and its finally, and lands in the outer catch.
					_channelLock.AcquireReaderLock(_channelLockTimeout);
					try
					{
						// Runs under the reader lock, so code that takes the writer lock on
						// _channelLock cannot run between this check and the call below.
						ValidateChannel();
						// The header value is the two fields _uname and _pwd put into a
						// format string, encoded as UTF-8 and then as Base64. For example, the 3
						// UTF-8 bytes of "a:b" become the 4 characters "YTpi". It is rebuilt on
						// every call, so a change to either field takes effect on the next
						// request.
						WebOperationContext.Current.OutgoingRequest.Headers[FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
						// The assignment makes result point at the returned value. If the call
						// throws, result is still the empty instance created above when the catch
						// uses it.
						return result = _channel.GetAttachedIdPoliciesToUserGroup(userGroupId);
					}
					finally
					{
						// Guards the release, because ReleaseReaderLock throws if the current
						// thread holds no reader lock.
						if (_channelLock.IsReaderLockHeld)
						{
							_channelLock.ReleaseReaderLock();
						}
					}
				}
			}
			catch (Exception e)
			{
				// Receives both the exception and the empty result; whatever HandleException
				// records on that object is what the caller gets back.
				HandleException(e, result);
				return result;
			}
		}

		/// <summary>
		/// Sends userGroupId and the whole userIds list in a single call. The list is passed as
		/// given: nothing here checks it for null, empty or duplicate ids.
		/// </summary>
		public NCheckServiceReturnValue AttachUsersToUserGroup(string userGroupId, IList<long> userIds)
		{
			NCheckServiceReturnValue result = new NCheckServiceReturnValue();
			try
			{
				using (new OperationContextScope((IContextChannel)_channel))
				{
					_channelLock.AcquireReaderLock(_channelLockTimeout);
					try
					{
						ValidateChannel();
						// Set inside the scope and after ValidateChannel. Outside the scope, the
						// header would go to whatever operation context was current rather than to
						// this call.
						WebOperationContext.Current.OutgoingRequest.Headers[FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
						return result = _channel.AttachUsersToUserGroup(userGroupId, userIds);
					}
					finally
					{
						if (_channelLock.IsReaderLockHeld)
						{
							_channelLock.ReleaseReaderLock();
						}
					}
				}
			}
			catch (Exception e)
			{
				HandleException(e, result);
				return result;
			}
		}

		/// <summary>
		/// Works like AttachUsersToUserGroup but also forwards restrictToOne, a string this method
		/// passes through without parsing or checking it.
		/// </summary>
		public NCheckServiceReturnValue AttachUsersToUserGroupFlagged(string userGroupId, string restrictToOne, IList<long> userIds)
		{
			NCheckServiceReturnValue result = new NCheckServiceReturnValue();
			try
			{
				using (new OperationContextScope((IContextChannel)_channel))
				{
					_channelLock.AcquireReaderLock(_channelLockTimeout);
					try
					{
						ValidateChannel();
						WebOperationContext.Current.OutgoingRequest.Headers[FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
						return result = _channel.AttachUsersToUserGroupFlagged(userGroupId, restrictToOne, userIds);
					}
					finally
					{
						if (_channelLock.IsReaderLockHeld)
						{
							_channelLock.ReleaseReaderLock();
						}
					}
				}
			}
			catch (Exception e)
			{
				HandleException(e, result);
				return result;
			}
		}

		/// <summary>
		/// Takes the same arguments as AttachUsersToUserGroup. The ids are forwarded unchanged, and
		/// nothing here checks them before sending.
		/// </summary>
		public NCheckServiceReturnValue DetachUsersFromUserGroup(string userGroupId, IList<long> userIds)
		{
			NCheckServiceReturnValue result = new NCheckServiceReturnValue();
			try
			{
				using (new OperationContextScope((IContextChannel)_channel))
				{
					_channelLock.AcquireReaderLock(_channelLockTimeout);
					try
					{
						ValidateChannel();
						WebOperationContext.Current.OutgoingRequest.Headers[FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
						return result = _channel.DetachUsersFromUserGroup(userGroupId, userIds);
					}
					finally
					{
						if (_channelLock.IsReaderLockHeld)
						{
							_channelLock.ReleaseReaderLock();
						}
					}
				}
			}
			catch (Exception e)
			{
				HandleException(e, result);
				return result;
			}
		}

		/// <summary>
		/// Forwards all eight arguments in the order the channel method takes them: paging through
		/// startIndex and count, sortPorperty and isDescending, updatedAfter, and loadImage. Here
		/// loadImage is a bool that defaults to false. GetAttachedUsersCountToUserGroups and
		/// GetUserByUserName instead take loadImage as a string that defaults to "False".
		/// </summary>
		public NCheckServiceReturnValue<IList<ActiveUserView>> GetAttachedUsersToUserGroups(string customerId, string userGroupIds, int startIndex, int count, string sortPorperty, DateTime updatedAfter, bool isDescending, bool loadImage = false)
		{
			// This generic wrapper holds a list of ActiveUserView rather than User.
			// GetAttachedUsersToUserGroupsByFilter, by contrast, returns full User objects.
			NCheckServiceReturnValue<IList<ActiveUserView>> result = new NCheckServiceReturnValue<IList<ActiveUserView>>();
			try
			{
				using (new OperationContextScope((IContextChannel)_channel))
				{
					_channelLock.AcquireReaderLock(_channelLockTimeout);
					try
					{
						ValidateChannel();
						WebOperationContext.Current.OutgoingRequest.Headers[FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
						return result = _channel.GetAttachedUsersToUserGroups(customerId, userGroupIds, startIndex, count, sortPorperty, updatedAfter, isDescending, loadImage);
					}
					finally
					{
						if (_channelLock.IsReaderLockHeld)
						{
							_channelLock.ReleaseReaderLock();
						}
					}
				}
			}
			catch (Exception e)
			{
				HandleException(e, result);
				return result;
			}
		}

		/// <summary>
		/// Passes filterField and value through as plain strings, so nothing in this proxy limits
		/// which field names may be used. userGroupIds is likewise sent as one string, without
		/// being split.
		/// </summary>
		public NCheckServiceReturnValue<IList<User>> GetAttachedUsersToUserGroupsByFilter(string customerId, string userGroupIds, string filterField, string value)
		{
			NCheckServiceReturnValue<IList<User>> result = new NCheckServiceReturnValue<IList<User>>();
			try
			{
				using (new OperationContextScope((IContextChannel)_channel))
				{
					_channelLock.AcquireReaderLock(_channelLockTimeout);
					try
					{
						ValidateChannel();
						WebOperationContext.Current.OutgoingRequest.Headers[FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
						return result = _channel.GetAttachedUsersToUserGroupsByFilter(customerId, userGroupIds, filterField, value);
					}
					finally
					{
						if (_channelLock.IsReaderLockHeld)
						{
							_channelLock.ReleaseReaderLock();
						}
					}
				}
			}
			catch (Exception e)
			{
				HandleException(e, result);
				return result;
			}
		}

		/// <summary>
		/// When the caller omits loadImage, the string "False" is sent verbatim. No conversion to
		/// bool happens in this proxy.
		/// </summary>
		public NCheckServiceReturnValueInt GetAttachedUsersCountToUserGroups(string customerId, string userGroupIds, string loadImage = "False")
		{
			// NCheckServiceReturnValueInt is its own wrapper type, so on failure HandleException
			// receives this type rather than a generic one.
			NCheckServiceReturnValueInt result = new NCheckServiceReturnValueInt();
			try
			{
				using (new OperationContextScope((IContextChannel)_channel))
				{
					_channelLock.AcquireReaderLock(_channelLockTimeout);
					try
					{
						ValidateChannel();
						WebOperationContext.Current.OutgoingRequest.Headers[FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
						return result = _channel.GetAttachedUsersCountToUserGroups(customerId, userGroupIds, loadImage);
					}
					finally
					{
						if (_channelLock.IsReaderLockHeld)
						{
							_channelLock.ReleaseReaderLock();
						}
					}
				}
			}
			catch (Exception e)
			{
				HandleException(e, result);
				return result;
			}
		}

		/// <summary>
		/// When the caller omits them, userGroupIds is sent as the string "-1" and loadImage as
		/// "False". Both defaults reach the channel unchanged.
		/// </summary>
		public NCheckServiceReturnValue<User> GetUserByUserName(string userName, string userGroupIds = "-1", string loadImage = "False")
		{
			NCheckServiceReturnValue<User> result = new NCheckServiceReturnValue<User>();
			try
			{
				using (new OperationContextScope((IContextChannel)_channel))
				{
					_channelLock.AcquireReaderLock(_channelLockTimeout);
					try
					{
						ValidateChannel();
						WebOperationContext.Current.OutgoingRequest.Headers[FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
						return result = _channel.GetUserByUserName(userName, userGroupIds, loadImage);
					}
					finally
					{
						if (_channelLock.IsReaderLockHeld)
						{
							_channelLock.ReleaseReaderLock();
						}
					}
				}
			}
			catch (Exception e)
			{
				HandleException(e, result);
				return result;
			}
		}

		/// <summary>
		/// Looks a user up by the single empCode string. The returned wrapper is either the
		/// service's answer or the empty instance after HandleException.
		/// </summary>
		public NCheckServiceReturnValue<User> GetUserByEmpCode(string empCode)
		{
			NCheckServiceReturnValue<User> result = new NCheckServiceReturnValue<User>();
			try
			{
				using (new OperationContextScope((IContextChannel)_channel))
				{
					_channelLock.AcquireReaderLock(_channelLockTimeout);
					try
					{
						ValidateChannel();
						WebOperationContext.Current.OutgoingRequest.Headers[FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
						return result = _channel.GetUserByEmpCode(empCode);
					}
					finally
					{
						if (_channelLock.IsReaderLockHeld)
						{
							_channelLock.ReleaseReaderLock();
						}
					}
				}
			}
			catch (Exception e)
			{
				HandleException(e, result);
				return result;
			}
		}

		/// <summary>
		/// Only customerId is sent, and the list of CustomerToUserGroupCustom comes back in the
		/// generic wrapper exactly as the service returned it.
		/// </summary>
		public NCheckServiceReturnValue<IList<CustomerToUserGroupCustom>> GetCustomFieldsFromCustomerToUserGroup(string customerId)
		{
			NCheckServiceReturnValue<IList<CustomerToUserGroupCustom>> result = new NCheckServiceReturnValue<IList<CustomerToUserGroupCustom>>();
			try
			{
				using (new OperationContextScope((IContextChannel)_channel))
				{
					_channelLock.AcquireReaderLock(_channelLockTimeout);
					try
					{
						ValidateChannel();
						WebOperationContext.Current.OutgoingRequest.Headers[FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
						return result = _channel.GetCustomFieldsFromCustomerToUserGroup(customerId);
					}
					finally
					{
						if (_channelLock.IsReaderLockHeld)
						{
							_channelLock.ReleaseReaderLock();
						}
					}
				}
			}
			catch (Exception e)
			{
				HandleException(e, result);
				return result;
			}
		}

		/// <summary>
		/// The check is scoped by customerId and loginName, and the boolean answer arrives wrapped
		/// in NCheckServiceReturnValueBool. On failure the caller gets the wrapper created below
		/// instead of a service answer.
		/// </summary>
		public NCheckServiceReturnValueBool IsUniqueUserName(string customerId, string loginName)
		{
			NCheckServiceReturnValueBool result = new NCheckServiceReturnValueBool();
			try
			{
				using (new OperationContextScope((IContextChannel)_channel))
				{
					_channelLock.AcquireReaderLock(_channelLockTimeout);
					try
					{
						ValidateChannel();
						WebOperationContext.Current.OutgoingRequest.Headers[FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
						return result = _channel.IsUniqueUserName(customerId, loginName);
					}
					finally
					{
						if (_channelLock.IsReaderLockHeld)
						{
							_channelLock.ReleaseReaderLock();
						}
					}
				}
			}
			catch (Exception e)
			{
				HandleException(e, result);
				return result;
			}
		}

		/// <summary>
		/// Forwards customerId, userId and the byte array named password unchanged. Nothing here
		/// checks the array for null or zero length.
		/// </summary>
		public NCheckServiceReturnValueBool IsUniqueRfid(string customerId, string userId, byte[] password)
		{
			NCheckServiceReturnValueBool result = new NCheckServiceReturnValueBool();
			try
			{
				using (new OperationContextScope((IContextChannel)_channel))
				{
					_channelLock.AcquireReaderLock(_channelLockTimeout);
					try
					{
						ValidateChannel();
						WebOperationContext.Current.OutgoingRequest.Headers[FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
						return result = _channel.IsUniqueRfid(customerId, userId, password);
					}
					finally
					{
						if (_channelLock.IsReaderLockHeld)
						{
							_channelLock.ReleaseReaderLock();
						}
					}
				}
			}
			catch (Exception e)
			{
				HandleException(e, result);
				return result;
			}
		}

		/// <summary>
		/// Has the same shape as IsUniqueRfid, with the same three arguments forwarded in the same
		/// order to a different channel operation.
		/// </summary>
		public NCheckServiceReturnValueBool IsUniqueBarcode(string customerId, string userId, byte[] password)
		{
			NCheckServiceReturnValueBool result = new NCheckServiceReturnValueBool();
			try
			{
				using (new OperationContextScope((IContextChannel)_channel))
				{
					_channelLock.AcquireReaderLock(_channelLockTimeout);
					try
					{
						ValidateChannel();
						WebOperationContext.Current.OutgoingRequest.Headers[FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
						return result = _channel.IsUniqueBarcode(customerId, userId, password);
					}
					finally
					{
						if (_channelLock.IsReaderLockHeld)
						{
							_channelLock.ReleaseReaderLock();
						}
					}
				}
			}
			catch (Exception e)
			{
				HandleException(e, result);
				return result;
			}
		}

		/// <summary>
		/// The value comes first and the group id second, in the same order the channel method
		/// takes them. Swapping them at a call site would not be caught, since both are strings.
		/// </summary>
		public NCheckServiceReturnValueBool IsUniqueUserCustomStringField1(string stringField1Value, string userGroupId)
		{
			NCheckServiceReturnValueBool result = new NCheckServiceReturnValueBool();
			try
			{
				using (new OperationContextScope((IContextChannel)_channel))
				{
					_channelLock.AcquireReaderLock(_channelLockTimeout);
					try
					{
						ValidateChannel();
						WebOperationContext.Current.OutgoingRequest.Headers[FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
						return result = _channel.IsUniqueUserCustomStringField1(stringField1Value, userGroupId);
					}
					finally
					{
						if (_channelLock.IsReaderLockHeld)
						{
							_channelLock.ReleaseReaderLock();
						}
					}
				}
			}
			catch (Exception e)
			{
				HandleException(e, result);
				return result;
			}
		}

		/// <summary>
		/// Sends customerId and taskId as strings and returns the list of TaskToUserGroupShedule
		/// the service sent back.
		/// </summary>
		public NCheckServiceReturnValue<IList<TaskToUserGroupShedule>> GetUserGroupToTaskShedule(string customerId, string taskId)
		{
			NCheckServiceReturnValue<IList<TaskToUserGroupShedule>> result = new NCheckServiceReturnValue<IList<TaskToUserGroupShedule>>();
			try
			{
				using (new OperationContextScope((IContextChannel)_channel))
				{
					_channelLock.AcquireReaderLock(_channelLockTimeout);
					try
					{
						ValidateChannel();
						WebOperationContext.Current.OutgoingRequest.Headers[FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
						return result = _channel.GetUserGroupToTaskShedule(customerId, taskId);
					}
					finally
					{
						if (_channelLock.IsReaderLockHeld)
						{
							_channelLock.ReleaseReaderLock();
						}
					}
				}
			}
			catch (Exception e)
			{
				HandleException(e, result);
				return result;
			}
		}

		/// <summary>
		/// Sends the whole shedule list in one request. A null or empty list is forwarded as it is,
		/// since nothing here checks it.
		/// </summary>
		public NCheckServiceReturnValue SetUserGroupToTaskShedule(IList<TaskToUserGroupShedule> shedule)
		{
			// This plain wrapper carries no payload, so only its status, as set by the service or
			// by HandleException, reaches the caller.
			NCheckServiceReturnValue result = new NCheckServiceReturnValue();
			try
			{
				using (new OperationContextScope((IContextChannel)_channel))
				{
					_channelLock.AcquireReaderLock(_channelLockTimeout);
					try
					{
						ValidateChannel();
						WebOperationContext.Current.OutgoingRequest.Headers[FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
						return result = _channel.SetUserGroupToTaskShedule(shedule);
					}
					finally
					{
						if (_channelLock.IsReaderLockHeld)
						{
							_channelLock.ReleaseReaderLock();
						}
					}
				}
			}
			catch (Exception e)
			{
				HandleException(e, result);
				return result;
			}
		}

		/// <summary>
		/// Sends userId separately from entity, and nothing here compares it with any id held
		/// inside entity. The long the service returns comes back in NCheckServiceReturnValueLong.
		/// </summary>
		public NCheckServiceReturnValueLong PutUser(string userId, User entity)
		{
			// On failure, this NCheckServiceReturnValueLong instance is the one passed to
			// HandleException and returned, so its value is whatever the type holds by default
			// unless HandleException changes it.
			NCheckServiceReturnValueLong result = new NCheckServiceReturnValueLong();
			try
			{
				using (new OperationContextScope((IContextChannel)_channel))
				{
					_channelLock.AcquireReaderLock(_channelLockTimeout);
					try
					{
						ValidateChannel();
						WebOperationContext.Current.OutgoingRequest.Headers[FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
						return result = _channel.PutUser(userId, entity);
					}
					finally
					{
						if (_channelLock.IsReaderLockHeld)
						{
							_channelLock.ReleaseReaderLock();
						}
					}
				}
			}
			catch (Exception e)
			{
				HandleException(e, result);
				return result;
			}
		}
	}
}

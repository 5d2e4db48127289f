/*
 * Declares the administrative REST contract of the service: each operation pairs an HTTP verb and
 * a URI template with a method, and WCF's web programming model binds path and query variables to
 * parameters by name and reads any remaining parameters from an XML request body. Operations are
 * grouped by area: customers, restricted locations, devices and peripherals, error modalities,
 * events, policies, settings, tasks, schedules, user groups, users, reports, session and status
 * calls, and biometric enrolment and login. Many lists are read through a paged range call paired
 * with a count call that takes the same filters, and many relations are edited through Attach,
 * Detach and GetAttached triples on one path, with the verb choosing the action. Bare operations
 * leave at most one parameter out of the template, and that parameter is the whole body. Wrapped
 * operations put every body parameter inside an element named after the operation, and they wrap
 * the response the same way.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;

using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using System;
using System.IO;

namespace NCheck.Core.Services
{
    /// <summary>
    /// The contract namespace qualifies the wrapper elements of the Wrapped operations and the
    /// parameter elements inside them, so a client building those bodies by hand must use exactly
    /// this namespace or the parameters will not bind.
    /// </summary>
    [ServiceContract(Namespace = "NCheck.Core.Services")]
    public interface IAdministratorService
    {
        #region Customers

        /// <summary>
        /// Only customerId binds from the query string. Because the style is Bare, the Customer
        /// parameter, the one parameter not named in the template, is read from the entire XML
        /// body. The long return wrapper sets this apart from the delete and get calls just below,
        /// which carry the customer in a path segment instead of the query.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "customers/put?customerId={customerId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueLong PutCustomer(string customerId, Customer entity);

        /// <summary>
        /// WCF requires path segment variables to be strings, which is why this numeric-looking
        /// identifier is typed as string here and throughout the contract. This route shares its
        /// path shape with GetCustomer, and the DELETE verb selects it.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "customers/{customerId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue DeleteCustomer(string customerId);

        /// <summary>
        /// WCF matches literal segments before variable ones, so a GET to customers/count reaches
        /// CustomerCount and never reaches this method with the value count.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "customers/{customerId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<Customer> GetCustomer(string customerId);

        /// <summary>
        /// The history list comes back as GeoLocationHistoryImpl items.
        /// AttachLocationRestrictionsFromHistory, the matching writer, takes GeoLocation values in
        /// its body, so a client that picks entries from this list passes a different element type
        /// on.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "locationHistory/{customerId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<List<GeoLocationHistoryImpl>> LoadLocationsFromHistory(string customerId);


        /// <summary>
        /// startIndex and count are converted from query text to int before the method runs, so a
        /// non-numeric value fails binding and never reaches the implementation. To page, pair this
        /// call with CustomerCount: a total of 45 with count 20 takes three calls.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "customers?startIndex={startIndex}&count={count}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<Customer>> GetCustomerRange(int startIndex, int count);

        #endregion

        #region Restricted locations

        /// <summary>
        /// The three scope keys are long query values here. LoadAttachedDevices takes the same
        /// three query keys as strings, so with that call any parsing happens inside the
        /// implementation rather than in WCF binding.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "restrictedLocations?customerId={customerId}&userGroupId={userGroupId}&userId={userId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<List<GeoLocation>> LoadRestrictedLocations(long customerId, long userGroupId, long userId);

        /// <summary>
        /// The template uses the same three query names as LoadRestrictedLocations, but all of them
        /// are strings, so WCF passes the text through unconverted.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "usergroupattacheddevices?customerId={customerId}&userGroupId={userGroupId}&userId={userId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<List<Device>> LoadAttachedDevices(string customerId, string userGroupId, string userId);

        /// <summary>
        /// The customer and group come from the query, and the device id list is the Bare body. The
        /// inverse call, DettachDevicesFromUserGroup, takes the group from the path and has no
        /// customer key.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "usergroups/enableddevices/put?customerId={customerId}&userGroupId={userGroupId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueBool AttachDevicesToUserGroup(string customerId, string userGroupId, IList<long> deviceIdList);

        /// <summary>
        /// The id list is the body of a DELETE request, so the client must be able to send a body
        /// with DELETE for this call to carry any ids.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "usergroups/{userGroupId}/devices", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueBool DettachDevicesFromUserGroup(string userGroupId, IList<long> deviceIds);
        #endregion

        #region Restricted locations for user

        /// <summary>
        /// Unlike LoadRestrictedLocations, this call is keyed by a device code rather than a user
        /// group, and it takes every key as a string.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "restrictedLocationsforuser?customerId={customerId}&userId={userId}&deviceCode={deviceCode}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<List<GeoLocation>> LoadAllRestrictedLocationsForUser(string customerId, string userId, string deviceCode);

        #endregion

        #region Customer

        /// <summary>
        /// The literal count segment is matched before customers/{customerId}, so this route is
        /// reachable even though GetCustomer shares the prefix. The value it returns is the total
        /// used to page GetCustomerRange.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "customers/count", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt CustomerCount();

        /// <summary>
        /// PUT, DELETE and GET share this path, and the verb alone selects attach, detach or read.
        /// For PUT, the task id list is the Bare body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "customers/{customerId}/tasks", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue AttachTasksToCustomer(string customerId, IList<long> taskIds);

        /// <summary>
        /// This has the same shape as the attach call, but it arrives as a DELETE with the id list
        /// in the body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "customers/{customerId}/tasks", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue DetachTasksFromCustomer(string customerId, IList<long> taskIds);

        /// <summary>
        /// The read returns TaskWithGroups items rather than the Task type used by the task routes,
        /// so a caller reusing Task parsers cannot consume this result directly.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "customers/{customerId}/tasks", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<TaskWithGroups>> GetAttachedTasksFromCustomer(string customerId);

        /// <summary>
        /// The result is the Event list attached to the customer named in the path, and the route
        /// sits beside the customer's tasks route.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "customers/{customerId}/events", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<Event>> GetAttachedEventsFromCustomer(string customerId);

        /// <summary>
        /// The path begins with the literal customerId, not customers, so a client must call it
        /// under that prefix. Building the URL from the other customer routes would miss it.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "customerId/{customerId}/devices", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<Device>> GetAttachedDevicesToCustomer(string customerId);

        /// <summary>
        /// All three scope keys bind as long query values, and the body carries the GeoLocation
        /// list. RemoveRestrictedLocations undoes this one location per call, while this call adds
        /// a whole list at once.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "usergroups/restrictedlocations/put?customerId={customerId}&userGroupId={userGroupId}&userId={userId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueBool AttachLocationRestrictionsFromHistory(long customerId, long userGroupId, long userId, IList<GeoLocation> locationIds);

        /// <summary>
        /// This reads the flag that SetPasswordConfiguredForFirstTime writes, and both calls are
        /// keyed by the same customerId.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "customers/{customerId}/passwdconfigured", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueBool GetPasswordConfiguredForFirstTime(string customerId);

        /// <summary>
        /// isConfigured is converted from query text, so it must be a bool literal such as true or
        /// false. No body is read because every parameter is named in the template.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "customers/passwdconfigured?customerId={customerId}&isConfigured={isConfigured}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue SetPasswordConfiguredForFirstTime(string customerId, bool isConfigured);

        /// <summary>
        /// This takes a single locationId per call, while the attach call takes a list, so clearing
        /// n locations takes n requests. customerId is a string here while the other three keys are
        /// long.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "usergroups/restrictedlocations/delete?customerId={customerId}&userGroupId={userGroupId}&userId={userId}&locationId={locationId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueBool RemoveRestrictedLocations(string customerId, long userGroupId, long userId, long locationId);


        /// <summary>
        /// This is the getter for the flag written by SetUseSeperatePasswordForWebUi, on the same
        /// path stem.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "customers/{customerId}/useseperatepasswdforweb", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueBool GetUseSeperatePasswordForWebUi(string customerId);

        /// <summary>
        /// value is a bool query variable. The route uses the customers/ prefix with a query rather
        /// than a path segment for the customer.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "customers/useseperatepasswdforweb?customerId={customerId}&value={value}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue SetUseSeperatePasswordForWebUi(string customerId, bool value);

        /// <summary>
        /// This route is separate from useseperatepasswdforweb, so the two bool values are fetched
        /// by different calls and a client needing both makes two requests.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "customers/{customerId}/hasWebUiPassword", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueBool GetHasSeperatePasswordForWebUi(string customerId);
        /// <summary>
        /// This is a PUT with no body parameter, because customerId comes from the query, so the
        /// request body is not read.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "customers/webuipassward/detach?customerId={customerId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue DetachWebUiPassword(string customerId);

        #endregion

        #region External Executable

        /// <summary>
        /// Although there is only one parameter, Wrapped style means the body must be an element
        /// named after the operation containing an element named entity, and the long result comes
        /// back inside a matching response wrapper.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "externalexecutables/put", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Wrapped)]
        NCheckServiceReturnValueLong PutExternalExecutable(ExternalExecutable entity);

        /// <summary>
        /// The id is a path segment and therefore a string. No body is read.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "externalexecutables/{id}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue DeleteExternalExecutable(string id);

        /// <summary>
        /// Both keys bind from the query as strings, and the result is a single Peripheral rather
        /// than a list.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "peripheralsbycomport?deviceId={deviceId}&comPort={comPort}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<Peripheral> GetDeviceBySerialPort(string deviceId, string comPort);

        /// <summary>
        /// clientCode binds from the path. lastUpdatedTime is not in the template, so under Wrapped
        /// style it travels as a named element inside the operation's wrapper body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "externalexecutables/update/{clientCode}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Wrapped)]
        NCheckServiceReturnValueBool UpdateExternalExecutable(string clientCode, DateTime lastUpdatedTime);

        /// <summary>
        /// This is paged within one clientCode. Unlike most range calls in this contract it has no
        /// companion count call, so a caller detects the last page from a short or empty result.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "externalexecutables/range?clientCode={clientCode}&startIndex={startIndex}&count={count}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<ExternalExecutable>> GetExternalExecutables(string clientCode, int startIndex, int count);
        #endregion

        /// <summary>
        /// lastupdatedTime is a DateTime query value, and WCF must be able to parse its text before
        /// the method runs. It lets a caller fetch only delete log entries newer than a known time,
        /// and startIndex and count page through them.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "deletelog/range?customerId={customerId}&lastupdatedTime={lastupdatedTime}&startIndex={startIndex}&count={count}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<DeleteLog>> GetDeleteLog(string customerId, DateTime lastupdatedTime, int startIndex, int count);

        #region User UpdatesS
        /// <summary>
        /// Both ids are Int64 query values. The result is the bare BiometricUpdateResult, not one
        /// of the NCheckServiceReturnValue wrappers, so callers read its fields directly.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "updateuserbiometric?userId={userId}&biometricId={biometricId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        BiometricUpdateResult UpdateBiometric(Int64 userId, Int64 biometricId);

        /// <summary>
        /// userId comes from the query and the password string is the Bare POST body. The plain
        /// Boolean result carries no wrapper.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "updateuserpassword?userId={userId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        Boolean UpdateUserPassword(Int64 userId, String password);

        #endregion

        #region Devices

        /// <summary>
        /// Unlike most Put operations in this contract, which return a long wrapper, this one
        /// returns the Device wrapper, giving the caller the stored entity.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "devices/{deviceId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<Device> PutDevice(string deviceId, Device entity);

        /// <summary>
        /// Both values bind from the query, so the PUT carries no body. isConnected must parse as a
        /// bool.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "devices/setdeviceconnected?deviceId={deviceId}&isConnected={isConnected}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueBool SetDeviceConnected(string deviceId, bool isConnected);

        /// <summary>
        /// Three parameters, entity, loginName and password, are outside the template, and Bare
        /// allows only one, so this call is Wrapped. Each of the three is a named element in the
        /// body, and deviceId comes from the path.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "userdevices/{deviceId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Wrapped)]
        NCheckServiceReturnValue<DeviceWithUserStatus> PutDeviceByUser(string deviceId, Device entity, string loginName, string password);

        /// <summary>
        /// A DELETE to this path shape is matched after the literal devices/deleteall route, so
        /// that literal segment never binds here as a device id.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "devices/{deviceId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue DeleteDevice(string deviceId);

        /// <summary>
        /// For GET, the literal routes devices/range, devices/count, devices/countbyfilter and
        /// devices/autostart are matched before this variable segment.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "devices/{deviceId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<Device> GetDevice(string deviceId);

        /// <summary>
        /// This is paged over all devices with no customer key. DeviceCount is its companion total.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "devices/range?startIndex={startIndex}&count={count}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<Device>> GetDeviceRange(int startIndex, int count);

        /// <summary>
        /// This shares the path devices/count with GetDeviceCountByCustomerId, which adds a
        /// customerId query variable. Both are GET, so the query string is what separates them.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "devices/count", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt DeviceCount();

        /// <summary>
        /// The template spells the variable deviceid while the parameter is deviceId. The binding
        /// still works because WCF matches template variable names case-insensitively. filter is an
        /// int query value.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "devices/countbyfilter?deviceid={deviceid}&filter={filter}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt DeviceCountByFilter(string deviceId, int filter);

        /// <summary>
        /// This call has the same shape and case-insensitive deviceid binding as
        /// DeviceCountByFilter, but sits on the peripherals path.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "peripherals/countbyfilter?deviceid={deviceid}&filter={filter}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt PeripheralCount(string deviceId, int filter);

        /// <summary>
        /// The route prefix is the singular device, unlike the plural devices used by the
        /// neighbouring calls, so the URL must be built with that exact prefix.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "device/rangebycustomer?customerId={customerId}&startIndex={startIndex}&count={count}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<Device>> GetDeviceRangeByCustomerId(string customerId, int startIndex, int count);

        /// <summary>
        /// This is the total that pages GetDeviceRangeByCustomerId. For example, 130 devices with
        /// count 50 means three range calls.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "devices/count?customerId={customerId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt GetDeviceCountByCustomerId(string customerId);

        /// <summary>
        /// GET on devices with a query selects this call, and PUT on the same path selects
        /// SetAutoStartNewDevices, so the verb alone tells the two apart.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "devices?customerId={customerId}&deviceCode={deviceCode}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<Device> GetDeviceByCode(string customerId, string deviceCode);

        /// <summary>
        /// autoStart binds as a bool from the query, and no body is read.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "devices?customerId={customerId}&autoStart={autoStart}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue SetAutoStartNewDevices(string customerId, bool autoStart);

        /// <summary>
        /// This reads the value written by SetAutoStartNewDevices, but under the literal
        /// devices/autostart path rather than a query on devices.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "devices/autostart?customerId={customerId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueBool GetAutoStartNewDevices(string customerId);

        /// <summary>
        /// Policies are identified by name strings rather than numeric ids, matching PutIdPolicy
        /// and DeleteIdPolicy, which are keyed by name. The name list is the Bare body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "devices/{deviceId}/idpolicies", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue AttachIdPoliciesToDevice(string deviceId, IList<string> policyNames);

        /// <summary>
        /// The policy name list travels in the DELETE body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "devices/{deviceId}/idpolicies", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue DetachIdPoliciesFromDevice(string deviceId, IList<string> policyNames);

        /// <summary>
        /// A GET on the same path as the attach and detach calls returns the attached IdPolicy
        /// list.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "devices/{deviceId}/idpolicies", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<IdPolicy>> GetAttachedIdPoliciesToDevice(string deviceId);

        /// <summary>
        /// peripheralId is not in the template, so under Bare style it is read from the body as a
        /// serialised string rather than from the URL.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "devices/{deviceId}/peripherals", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue AttachPeripheralToDevice(string deviceId, string peripheralId);

        /// <summary>
        /// This mirrors the attach call, with peripheralId as the body of a DELETE.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "devices/{deviceId}/peripherals", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue DetachPeripheralFromDevice(string deviceId, string peripheralId);

        /// <summary>
        /// The read counterpart on the same path returns a list, even though the attach and detach
        /// calls move one peripheral per request.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "devices/{deviceId}/peripherals", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<Peripheral>> GetAttachedPeripheralToDevice(string deviceId);

        /// <summary>
        /// Both ids come from the query, and the Peripheral entity is the Bare body. The long
        /// result is returned in a wrapper.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "peripherals/peripheral?peripheralId={peripheralId}&deviceId={deviceId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueLong PutPeripheral(string peripheralId, string deviceId, Peripheral peripheral);

        /// <summary>
        /// This has the same parameter shape as PutPeripheral on its own route, so a client chooses
        /// between the two by URL, not by payload.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "offlineperipherals/peripheral?peripheralId={peripheralId}&deviceId={deviceId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueLong PutOfflinePeripheral(string peripheralId, string deviceId, Peripheral peripheral);

        /// <summary>
        /// The only parameter is in the path, so no request body is read. Wrapped style still wraps
        /// the response in an element named after the operation.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "peripherals/{peripheralId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Wrapped)]
        NCheckServiceReturnValue RemovePeripheral(string peripheralId);

        /// <summary>
        /// The PeripheralPair is the Bare body, and the device comes from the query.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "pairedperipherals/pairedperipheral?deviceId={deviceId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueLong PutPairedPeripheral(string deviceId, PeripheralPair peripheral);

        /// <summary>
        /// GET on this path names the segment deviceId, while DELETE on the same shape in
        /// RemovePairedPeripheral names it peripheralId. The verb therefore decides what kind of id
        /// the segment holds.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "pairedperipherals/{deviceId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<PeripheralPair>> GetPairedPeripherals(string deviceId);

        /// <summary>
        /// The segment here is a peripheral id. As with RemovePeripheral, Wrapped style affects
        /// only the response, because there is no body parameter.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "pairedperipherals/{peripheralId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Wrapped)]
        NCheckServiceReturnValue RemovePairedPeripheral(string peripheralId);

        /// <summary>
        /// The Obsolete attribute raises warnings only for code compiled against this interface.
        /// The route is still part of the contract and is still served.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "peripherals?hardwareId={hardwareId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        [Obsolete("Method is deprecated, please use GetPeripheralByDeviceAndHardwareId instead.")]
        NCheckServiceReturnValue<Peripheral> GetPeripheralByHardwareId(string hardwareId);

        /// <summary>
        /// This lookup is also marked obsolete in favour of GetPeripheralByDeviceAndHardwareId, and
        /// it stays reachable over HTTP.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "peripheralsByMac?hardwareId={hardwareId}&mac={mac}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        [Obsolete("Method is deprecated, please use GetPeripheralByDeviceAndHardwareId instead.")]
        NCheckServiceReturnValue<Peripheral> GetPeripheralByHardwareIdAndMac(string hardwareId, string mac);

        /// <summary>
        /// deviceId and macAddress both come from the query, and the Device entity is the Bare
        /// body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "devices/bymac?deviceId={deviceId}&macAddress={macAddress}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<Device> PutDeviceByMac(string deviceId, string macAddress, Device entity);

        /// <summary>
        /// All four parameters are body elements inside the wrapper, so the URL carries nothing.
        /// errorModaltiyAdd is spelled that way in the element name a client must send.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "matchuser", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Wrapped)]
        [Obsolete("Method is deprecated, please use IsDuplicateModality instead.")]
        NCheckServiceReturnValue<IList<User>> MatchUser(string customerId, string deviceCode, IList<IdentificationTypeValuePair> idData, bool errorModaltiyAdd);

        /// <summary>
        /// This is the lookup named by the obsolete hardware-id calls above. Both keys bind from
        /// the query as strings.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "peripheral?deviceId={deviceId}&hardwareId={hardwareId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<Peripheral> GetPeripheralByDeviceAndHardwareId(string deviceId, string hardwareId);

        /// <summary>
        /// The media format id is the path segment and the MediaFormat is the Bare body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "mediaformats/{mediaFormatId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueLong PutMediaFormat(string mediaFormatId, MediaFormat format);

        /// <summary>
        /// Media formats are listed per peripheral through a query value rather than a path
        /// segment.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "mediaformats?peripheralId={peripheralId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<MediaFormat>> GetMediaFormats(string peripheralId);

        /// <summary>
        /// The id list is the Bare body of the PUT, and the DELETE and GET on the same path are the
        /// matching detach and read.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "devices/{deviceId}/userGroups", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue AttachUserGroupsToDevice(string deviceId, IList<long> userGroupIds);

        /// <summary>
        /// The user group id list travels in the DELETE body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "devices/{deviceId}/userGroups", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue DetachUserGroupsFromDevice(string deviceId, IList<long> userGroupIds);

        /// <summary>
        /// This returns the groups attached to the device named in the path.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "devices/{deviceId}/userGroups", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<UserGroup>> GetAttachedUserGroupsToDevice(string deviceId);

        /// <summary>
        /// The first segment here holds a customer id, in the slot other device routes use for a
        /// device id. The literal third segment keeps this route apart from
        /// devices/{deviceId}/peripherals and the other three-segment device routes.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "devices/{customerId}/CustomerToDeviceCustom", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<CustomerToDeviceCustom>> GetCustomFieldsFromCustomerToDevice(string customerId);

        /// <summary>
        /// This is a bulk delete scoped by the customer query value. It returns an int wrapper,
        /// while single deletes return the plain wrapper.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "devices/deleteall?customerId={customerId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt DeleteAllDevices(string customerId);

        #endregion

        #region Error modalities

        /// <summary>
        /// The id in the path and the ErrorModality in the Bare body follow the same pattern as the
        /// other Put calls.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "errormodalities/{errorModalityId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueLong PutErrorModality(string errorModalityId, ErrorModality entity);

        /// <summary>
        /// Removal is a PUT to the literal remove segment with the id list as the body, not a
        /// DELETE. Because literals win, a PUT to this path never reaches PutErrorModality.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "errormodalities/remove", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue DeleteErrorModality(IList<long> errorModalityIds);

        /// <summary>
        /// For GET, the literal routes range, count and rangebycustomer are matched before this
        /// variable segment.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "errormodalities/{errorModalityId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<ErrorModality> GetErrorModality(string errorModalityId);

        /// <summary>
        /// This pages over all error modalities with no customer scope, and ErrorModalityCount
        /// gives the total.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "errormodalities/range?startIndex={startIndex}&count={count}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<ErrorModality>> GetErrorModalityRange(int startIndex, int count);

        /// <summary>
        /// This shares errormodalities/count with GetErrorModalityCountByCustomerId, which differs
        /// only by its customerId query.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "errormodalities/count", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt ErrorModalityCount();

        /// <summary>
        /// This is the customer-scoped range, and the next call counts the same set.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "errormodalities/rangebycustomer?customerId={customerId}&startIndex={startIndex}&count={count}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<ErrorModality>> GetErrorModalityRangeByCustomerId(string customerId, int startIndex, int count);

        /// <summary>
        /// This is the total for paging GetErrorModalityRangeByCustomerId.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "errormodalities/count?customerId={customerId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt GetErrorModalityCountByCustomerId(string customerId);

        /// <summary>
        /// A PUT with no parameters takes no customer key, so its scope is decided entirely inside
        /// the implementation.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "errormodalities/clearall", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue ClearAllErrorModalities();

        #endregion

        #region Events

        /// <summary>
        /// The event id in the path and the Event in the Bare body follow the standard Put pattern.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "events/{eventId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueLong PutEvent(string eventId, Event entity);

        /// <summary>
        /// The description travels in the query string, so the caller must URL-encode it. Nothing
        /// is read from the body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "events/description?eventId={eventId}&description={description}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueBool PutEventDescription(string eventId, string description);


        /// <summary>
        /// The literal events/clear DELETE route is matched before this one, so a DELETE to that
        /// path reaches DeleteAllEventLogs instead.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "events/{eventId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue DeleteEvent(string eventId);

        /// <summary>
        /// This call takes no parameters at all, and its route is the literal clear under events.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "events/clear", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue DeleteAllEventLogs();

        /// <summary>
        /// For GET, the literal routes count, peripheral, devices and images are matched before
        /// this variable segment.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "events/{eventId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<Event> GetEvent(string eventId);

        /// <summary>
        /// This pages over all events, with EventCount as the total.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "events?startIndex={startIndex}&count={count}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<Event>> GetEventRange(int startIndex, int count);

        /// <summary>
        /// The literal count segment keeps this route apart from GetEvent.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "events/count", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt EventCount();

        /// <summary>
        /// The user group ids are the Bare body, and the event comes from the path.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "events/{eventId}/userGroups", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue AttachUserGroupsToEvent(string eventId, IList<long> userGroupIds);

        /// <summary>
        /// The id list travels in the DELETE body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "events/{eventId}/userGroups", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue DetachUserGroupsFromEvent(string eventId, IList<long> userGroupIds);

        /// <summary>
        /// This returns the user groups attached to the event in the path.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "events/{eventId}/userGroups", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<UserGroup>> GetAttachedUserGroupsToEvent(string eventId);

        /// <summary>
        /// Unlike the sibling attach calls, this one is Wrapped, so userGroupIds must be a named
        /// element inside the operation wrapper, while DetachAttendantGroupsFromEvent takes the
        /// bare list. The attach and detach paths also differ: attachattendantGroups versus
        /// detachattendantGroups.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "events/{eventId}/attachattendantGroups", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Wrapped)]
        NCheckServiceReturnValue AttachAttendantGroupsToEvent(string eventId, IList<long> userGroupIds);

        /// <summary>
        /// This is Bare, so the id list is the whole DELETE body, unlike the Wrapped attach call.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "events/{eventId}/detachattendantGroups", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue DetachAttendantGroupsFromEvent(string eventId, IList<long> userGroupIds);

        /// <summary>
        /// This read uses a third path, attendantGroups, not either of the attach or detach
        /// segments.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "events/{eventId}/attendantGroups", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<UserGroup>> GetAttachedAttendantGroupsToEvent(string eventId);

        /// <summary>
        /// Policy names, not ids, form the Bare body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "events/{eventId}/idpolicies", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue AttachIdPoliciesToEvent(string eventId, IList<string> policyNames);

        /// <summary>
        /// The policy name list travels in the DELETE body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "events/{eventId}/idpolicies", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue DetachIdPoliciesFromEvent(string eventId, IList<string> policyNames);

        /// <summary>
        /// This returns the IdPolicy list attached to the event.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "events/{eventId}/idpolicies", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<IdPolicy>> GetAttachedIdPoliciesToEvent(string eventId);

        /// <summary>
        /// The device ids are the Bare body of the PUT.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "events/{eventId}/devices", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue AttachDevicesToEvent(string eventId, IList<long> deviceIds);

        /// <summary>
        /// The device id list travels in the DELETE body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "events/{eventId}/devices", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue DetachDevicesFromEvent(string eventId, IList<long> deviceIds);

        /// <summary>
        /// GetAttachedEventsForDevice is the reverse lookup, from a device to its events.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "events/{eventId}/devices", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<Device>> GetAttachedDevicesToEvent(string eventId);

        /// <summary>
        /// This takes a long id list, while AttachPeripheralToDevice takes a single string id, so
        /// the two peripheral attach calls have different body types.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "events/{eventId}/peripheral", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue AttachPeripheralToEvent(string eventId, IList<long> peripheralIds);

        /// <summary>
        /// The peripheral id list travels in the DELETE body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "events/{eventId}/peripheral", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue DetachPeripheralFromEvent(string eventId, IList<long> peripheralIds);

        /// <summary>
        /// The literal events/peripheral route is matched before events/{eventId}, and the
        /// peripheral comes from the query.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "events/peripheral?peripheralId={peripheralId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<Event>> GetAttachedEventsForPeripheral(string peripheralId);

        /// <summary>
        /// This is the reverse of GetAttachedDevicesToEvent, served from the literal devices
        /// segment.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "events/devices?deviceId={deviceId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<Event>> GetAttachedEventsForDevice(string deviceId);

        /// <summary>
        /// As with the other custom field routes, the first variable segment holds a customer id.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "events/{customerId}/CustomerToEventCustom", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<CustomerToEventCustom>> GetCustomFieldsFromCustomerToEvent(string customerId);

        /// <summary>
        /// from and to are DateTime query values that WCF must parse. startIndex and count page the
        /// matching images, and there is no companion count call.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "events/images?customerId={customerId}&userId={userId}&shiftId={shiftId}&from={from}&to={to}&startIndex={startIndex}&count={count}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<EventLogImage>> GetEventLogImages(string customerId, string userId, string shiftId, DateTime from, DateTime to, int startIndex, int count);
        #endregion

        #region Policies

        /// <summary>
        /// Policies are keyed by name, so the call returns the plain wrapper with no generated id.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "idpolicies/{name}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue PutIdPolicy(string name, IdPolicy policy);

        /// <summary>
        /// The path variable is policyName here and name in PutIdPolicy. The verb decides which
        /// call receives the segment.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "idpolicies/{policyName}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue DeleteIdPolicy(string policyName);

        /// <summary>
        /// The name is read from the query on the bare idpolicies path, not from a path segment as
        /// in the put and delete calls.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "idpolicies?name={name}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IdPolicy> GetPoliciesByName(string name);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "idpolicies/CheckPassword?customerId={customerId}&loginName={loginName}&password={password}&userRole={userRole}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueBool CheckCurrentPassword(string customerId, string loginName, byte[] password, string userRole);
        #endregion

        #region Settings

        /// <summary>
        /// lastupdatedTime lets a client fetch only settings changed after a known time. The
        /// customer, device id and device code together scope the result.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "settings/all?customerId={customerId}&deviceId={deviceId}&deviceCode={deviceCode}&lastupdatedTime={lastupdatedTime}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<DbSetting>> GetSettings(string customerId, string deviceId, string deviceCode, DateTime lastupdatedTime);

        /// <summary>
        /// This uses the same three scope keys as GetSettings, filtered by one key value instead of
        /// a time.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "settings/key?customerId={customerId}&deviceId={deviceId}&deviceCode={deviceCode}&keyValue={keyValue}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<DbSetting>> GetSettingByKeys(string customerId, string deviceId, string deviceCode, string keyValue);

        /// <summary>
        /// This is Wrapped with a single parameter, so the list must appear as a settings element
        /// inside the operation wrapper.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "settings/all", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Wrapped)]
        NCheckServiceReturnValue SetSettings(IList<DbSetting> settings);

        /// <summary>
        /// This reads the EmailNotification that SetEmailConfigurations stores for the same
        /// customer.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "settings/emailconfigurations?customerId={customerId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<EmailNotification> GetEmailConfigurations(string customerId);

        /// <summary>
        /// customerId comes from the query, and the EmailNotification is the Bare body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "settings/emailconfigurations?customerId={customerId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue SetEmailConfigurations(string customerId, EmailNotification emailNotification);

        /// <summary>
        /// The path value travels in the query, so it must be URL-encoded. The void return gives an
        /// empty response body, and no customer key is taken.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "settings/setimagelogpath?logImagesPath={logImagesPath}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        void SetImageLogPath(string logImagesPath);

        /// <summary>
        /// The job id comes from the path and the RoutineJob from the Bare body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "routinejobs/{jobId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueLong PutRoutineJob(string jobId, RoutineJob entity);

        /// <summary>
        /// A DELETE on the same path shape as the put removes the job.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "routinejobs/{jobId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue DeleteRoutineJob(string jobId);

        /// <summary>
        /// The variable is named routineWorkEnumId, although PUT and DELETE call the same slot
        /// jobId. The literal routinejobs/count GET is matched first.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "routinejobs/{routineWorkEnumId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<RoutineJob> GetRoutineJob(string routineWorkEnumId);

        /// <summary>
        /// The literal count segment keeps this route apart from GetRoutineJob.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "routinejobs/count?customerId={customerId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt GetRoutineJobCountByCustomerId(string customerId);

        /// <summary>
        /// This filters by a work string together with the customer, and returns a list.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "routinejobs?customerId={customerId}&work={work}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<RoutineJob>> GetRoutineJobsByWork(string customerId, string work);

        /// <summary>
        /// This returns the generic NCheckServiceReturnValue of String, while the database version
        /// call uses the NCheckServiceReturnValueString type.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "settings/applicationversion", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<String> GetApplicationVersion();

        /// <summary>
        /// The version text to test comes from the query, and the answer is a bool wrapper.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "version/isVersionSupported?version={version}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueBool IsVersionSupported(String version);

        /// <summary>
        /// The customerId query value scopes the database version string returned.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "version/database?customerId={customerId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueString GetDatabaseVersion(String customerId);

        /// <summary>
        /// This reads the value stored by SetDatabaseGuid.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "database/guid?customerId={customerId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueString GetDatabaseGuid(String customerId);

        /// <summary>
        /// The guid string is the Bare body, and unlike the getter, the setter takes no customer
        /// key.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "database/guid", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue SetDatabaseGuid(String guid);

        /// <summary>
        /// This returns a string wrapper scoped by the customer query value.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "web/uri?customerId={customerId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueString GetWebUri(String customerId);


        /// <summary>
        /// The version string is the Bare body. The route is a single capitalised literal.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "SetApplicationVersion", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue SetApplicationVersion(string version);

        /// <summary>
        /// This reads the ErrorModalitiesDetails stored by the setter below.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "settings/errormodaltiydetails?customerId={customerId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<ErrorModalitiesDetails> GetErrorModaltiyDetails(string customerId);

        /// <summary>
        /// customerId comes from the query, and the details object is the Bare body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "settings/errormodaltiydetails?customerId={customerId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue SetErrorModaltiyDetails(string customerId, ErrorModalitiesDetails errorModalitiesDetails);

        /// <summary>
        /// The getter returns an int wrapper, while the setter takes the
        /// MissingWorkedEndTimeCalculationMehtod enum, so a client converts between the numeric and
        /// enum forms.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "settings/misssingworkendcalculationmethod?customerId={customerId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt GetMissingWorkEndCalculationMethod(string customerId);

        /// <summary>
        /// customerId comes from the query, and the enum value is the Bare body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "settings/misssingworkendcalculationmethod?customerId={customerId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue SetMissingWorkEndCalculationMethod(string customerId, MissingWorkedEndTimeCalculationMehtod calculationMethod);

        /// <summary>
        /// This reads the bool that SetSaveEventLogImages writes.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "settings/saveeventlogimages?customerId={customerId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueBool GetSaveEventLogImages(string customerId);

        /// <summary>
        /// Only customerId is in the template, so the bool is the Bare body, not a query value.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "settings/saveeventlogimages?customerId={customerId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue SetSaveEventLogImages(string customerId, bool saveEventLogImages);

        /// <summary>
        /// The getter and setter use different literal paths, geteventlogimagestimeout and
        /// seteventlogimagestimeout.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "settings/geteventlogimagestimeout?customerId={customerId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt GetEventLogImagesTimeout(string customerId);

        /// <summary>
        /// days is an int query value, unlike SetSaveEventLogImages, which carries its value in the
        /// body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "settings/seteventlogimagestimeout?customerId={customerId}&days={days}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue SetEventLogImagesTimeout(string customerId, int days);

        /// <summary>
        /// This returns an int wrapper, and no setter for it appears alongside.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "settings/mininout?customerId={customerId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt GetPermittedMinTimeDistanceForInOut(string customerId);


        /// <summary>
        /// sizeIndex is an int query value and the PUT reads no body. It is an index, and its
        /// mapping to sizes is decided by the implementation.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "settings/profileimagesize?customerId={customerId}&sizeIndex={sizeIndex}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue SaveProfileImageSize(string customerId, int sizeIndex);

        /// <summary>
        /// This reads the index stored by SaveProfileImageSize.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "settings/profileimagesize?customerId={customerId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt GetProfileImageSize(string customerId);

        /// <summary>
        /// This reads the flag that SetUseEmptyAdminPassword writes.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "settings/UseEmptyAdminPassword?customerId={customerId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueBool GetUseEmptyAdminPassword(string customerId);

        /// <summary>
        /// customerId comes from the query. useEmptyPassword and newPassword are both outside the
        /// template, so Wrapped style is needed to send them as two named body elements.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "settings/UseEmptyAdminPassword?customerId={customerId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Wrapped)]
        NCheckServiceReturnValue SetUseEmptyAdminPassword(string customerId, bool useEmptyPassword, IdentificationRecord newPassword);
        #endregion

        #region Tasks

        /// <summary>
        /// taskId comes from the path. customerId and entity are both outside the template, so they
        /// travel as named elements in the wrapped body. DeleteTask takes customerId from the query
        /// instead.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "tasks/{taskId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Wrapped)]
        NCheckServiceReturnValueLong PutTask(string customerId, string taskId, Task entity);

        /// <summary>
        /// The literal delete segment plus the DELETE verb select this call, and both ids come from
        /// the query.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "tasks/delete/?customerId={customerId}&taskId={taskId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue DeleteTask(string customerId, string taskId);

        /// <summary>
        /// For GET, the literal routes count, devices and usergroupsAll are matched before this
        /// variable segment.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "tasks/{taskId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<Task> GetTask(string taskId);

        /// <summary>
        /// This name lookup sits under its own root, tasksByName, rather than under tasks.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "tasksByName?name={name}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<Task> GetTaskByName(string name);

        /// <summary>
        /// This is paged over all tasks with no customer scope, and TaskCount gives the total.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "tasks?startIndex={startIndex}&count={count}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<Task>> GetTaskRange(int startIndex, int count);

        /// <summary>
        /// The literal count keeps this route apart from GetTask.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "tasks/count", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt TaskCount();

        /// <summary>
        /// startTime is a DateTime and taskStartSeconds an Int64 query value, while taskId stays a
        /// string. The PUT reads no body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "tasks/rearrangestarttime?startTime={startTime}&taskStartSeconds={taskStartSeconds}&taskId={taskId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueBool ReArrangeTaskStartTime(DateTime startTime, Int64 taskStartSeconds, string taskId);

        /// <summary>
        /// customerId and a DateTime day come from the query, and the PUT carries no body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "tasks/reevaluateday?customerId={customerId}&day={day}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueBool ReEvaluateDay(string customerId, DateTime day);

        /// <summary>
        /// This adds a userId to the ReEvaluateDay keys, so it works per user rather than per
        /// customer.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "tasks/rearrangeday?customerId={customerId}&userId={userId}&day={day}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueBool ReArrangeDay(string customerId, string userId, DateTime day);
        #endregion

        #region events
        /// <summary>
        /// log is the only body parameter, wrapped in the operation element, and validate and
        /// filterDuplicates come from the query. The false default on filterDuplicates applies to
        /// callers compiled against this interface, not to values bound from a request.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "eventLogs/update?validate={validate}&filterDuplicates={filterDuplicates}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Wrapped)]
        NCheckServiceReturnValue<TaskEnrollEventData> UpdateEventLog(EventLog log, bool validate, bool filterDuplicates = false);

        /// <summary>
        /// timeStamp is a string, not a DateTime, so WCF passes the text unparsed and the format is
        /// decided by the implementation.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "eventLogs/delete?userId={userId}&timeStamp={timeStamp}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueBool DeleteEventLogByTime(string userId, string timeStamp);

        /// <summary>
        /// This is a PUT on eventLogs/{eventLogId}, while GET on the same path is GetEventLog. For
        /// PUT, the literal eventLogs/update route of UpdateEventLog is matched before this
        /// variable segment.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "eventLogs/{eventLogId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue DeleteEventLog(string eventLogId);

        /// <summary>
        /// The lastSyncId path segment selects the offline event logs to remove.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "eventLogs/offline/{lastSyncId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue DeleteOfflineEventLog(string lastSyncId);


        /// <summary>
        /// This GET shares its path shape with DeleteEventLog's PUT, and the verb decides between
        /// them.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "eventLogs/{eventLogId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<EventLog> GetEventLog(string eventLogId);

        /// <summary>
        /// This sits under its own root, latestEventLogForUsers, scoped by customer.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "latestEventLogForUsers/{customerId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<EventLog>> GetLatestEventLogForUsers(string customerId);

        /// <summary>
        /// This returns the EventLogDataModel rows for one event log, under a separate root from
        /// the event log itself.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "eventLogData/{eventLogId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<EventLogDataModel>> GetEventLogData(string eventLogId);

        /// <summary>
        /// customerId comes from the path, and the AutoFixOptions parameter, named log, is a
        /// wrapped body element.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "eventLogs/{customerId}/autofix", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Wrapped)]
        NCheckServiceReturnValueBool AutoFixEventLog(string customerId, AutoFixOptions log);
        #endregion

        #region Task instance views

        /// <summary>
        /// All ids are strings, the period is two DateTime query values, and startIndex and count
        /// page the calendar day views.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "taskinstanceViews/rangeofuser?customerId={customerId}&taskId={taskId}&userId={userId}&userGroupId={userGroupId}&start={start}&end={end}&startIndex={startIndex}&count={count}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<TaskInstanceCalenderDayView>> GetTaskInstanceViewRangeForPeriod(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end, int startIndex, int count);

        /// <summary>
        /// Unlike the user variant, this one has no paging parameters but adds getOnlyErrors, so it
        /// returns the whole matching set in one response.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "taskinstanceViews/rangeofall?customerId={customerId}&taskId={taskId}&userId={userId}&userGroupId={userGroupId}&getOnlyErrors={getOnlyErrors}&start={start}&end={end}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<TaskInstanceCalenderDayView>> GetTaskInstanceViewRangeAllForPeriod(string customerId, string taskId, string userId, string userGroupId, bool getOnlyErrors, DateTime start, DateTime end);

        /// <summary>
        /// All ids are long here, unlike most report calls, which take strings.
        /// GetRawEventLogViewRangeCount takes the same eight filters for paging.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "raweventLogviews/rangefortask?customerId={customerId}&taskId={taskId}&userId={userId}&userGroupId={userGroupId}&showOnlyErrors={showOnlyErrors}&showDeleted={showDeleted}&from={from}&to={to}&startIndex={startIndex}&count={count}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<EventLogView>> GetRawEventLogViewRange(long customerId, long taskId, long userId, long userGroupId, bool showOnlyErrors, bool showDeleted, DateTime from, DateTime to, int startIndex, int count);

        /// <summary>
        /// This takes the same filters minus paging. For example, a total of 230 with count 100
        /// means three range calls.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "raweventLogviews/rangefortask/count?customerId={customerId}&taskId={taskId}&userId={userId}&userGroupId={userGroupId}&showOnlyErrors={showOnlyErrors}&showDeleted={showDeleted}&from={from}&to={to}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt GetRawEventLogViewRangeCount(long customerId, long taskId, long userId, long userGroupId, bool showOnlyErrors, bool showDeleted, DateTime from, DateTime to);

        /// <summary>
        /// This takes the same ten query values as GetRawEventLogViewRange but returns
        /// EventLogViewWithData items.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "raweventLogviewdata/rangefortask?customerId={customerId}&taskId={taskId}&userId={userId}&userGroupId={userGroupId}&showOnlyErrors={showOnlyErrors}&showDeleted={showDeleted}&from={from}&to={to}&startIndex={startIndex}&count={count}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<EventLogViewWithData>> GetRawEventLogViewWithDataRange(long customerId, long taskId, long userId, long userGroupId, bool showOnlyErrors, bool showDeleted, DateTime from, DateTime to, int startIndex, int count);

        /// <summary>
        /// userGroupIds is one string, so several groups are encoded in it in a format parsed by
        /// the implementation. updatedAfter limits results to recent changes, and the false default
        /// on loadImage applies only to in-process callers.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "eventLogviews/onlinestatus?customerId={customerId}&userGroupIds={userGroupIds}&startIndex={startIndex}&count={count}&sortPorperty={sortPorperty}&updatedAfter={updatedAfter}&isDescending={isDescending}&loadImage={loadImage}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<ActiveUserView>> GetUsersOnlineStatus(string customerId, string userGroupIds, int startIndex, int count, string sortPorperty, DateTime updatedAfter, Boolean isDescending, Boolean loadImage = false);
        #endregion

        #region Task associations

        /// <summary>
        /// The event ids are the Bare body of the PUT.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "tasks/{taskId}/events", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue AttachEventsToTask(string taskId, IList<long> eventIds);

        /// <summary>
        /// The event id list travels in the DELETE body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "tasks/{taskId}/events", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue DetachEventsFromTask(string taskId, IList<long> eventIds);

        /// <summary>
        /// This returns every event attached to the task.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "tasks/{taskId}/events", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<Event>> GetAttachedEventsToTask(string taskId);

        /// <summary>
        /// This sits on its own literal segment beside the full event list and returns an Event
        /// list.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "tasks/{taskId}/eventsFirstAndLast", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<Event>> GetAttachedFirstAndLastEventsToTask(string taskId);

        /// <summary>
        /// The user group ids are the Bare body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "tasks/{taskId}/usergroups", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue AttachUserGroupsToTask(string taskId, IList<long> userGroupIds);

        /// <summary>
        /// Detaching is a Wrapped PUT to the delete segment, not a DELETE, so userGroupIds is a
        /// named element inside the operation wrapper.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "tasks/{taskId}/usergroups/delete", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Wrapped)]
        NCheckServiceReturnValue DetachUserGroupsFromTask(string taskId, IList<long> userGroupIds);

        /// <summary>
        /// This returns the user groups attached to the task in the path.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "tasks/{taskId}/usergroups", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<UserGroup>> GetAttachedUserGroupsToTask(string taskId);

        /// <summary>
        /// The literal usergroupsAll segment is matched before tasks/{taskId} for GET, and the
        /// customer comes from the query.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "tasks/usergroupsAll?customerId={customerId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<UserGroup>> GetAttachedUserGroupsToAllTasks(string customerId);


        /// <summary>
        /// This attaches attendant groups on their own path, with the id list as the Bare body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "tasks/{taskId}/attendantgroups", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue AttachAttendantGroupsToTask(string taskId, IList<long> userGroupIds);

        /// <summary>
        /// This detach is a DELETE carrying the id list in its body, unlike the user group detach
        /// above.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "tasks/{taskId}/attendantgroups", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue DetachAttendantGroupsFromTask(string taskId, IList<long> userGroupIds);

        /// <summary>
        /// This returns the attendant groups attached to the task.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "tasks/{taskId}/attendantgroups", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<UserGroup>> GetAttachedAttendantGroupsToTask(string taskId);

        /// <summary>
        /// Policy names form the Bare body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "tasks/{taskId}/idpolicies", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue AttachIdPoliciesToTask(string taskId, IList<string> policyNames);

        /// <summary>
        /// The policy name list travels in the DELETE body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "tasks/{taskId}/idpolicies", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue DetachIdPoliciesFromTask(string taskId, IList<string> policyNames);

        /// <summary>
        /// This returns the policies attached to the task.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "tasks/{taskId}/idpolicies", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<IdPolicy>> GetAttachedIdPoliciesToTask(string taskId);

        /// <summary>
        /// The device ids are the Bare body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "tasks/{taskId}/devices", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue AttachDevicesToTask(string taskId, IList<long> deviceIds);

        /// <summary>
        /// The device id list travels in the DELETE body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "tasks/{taskId}/devices", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue DetachDevicesFromTask(string taskId, IList<long> deviceIds);

        /// <summary>
        /// modifyStartTime is a DateTime query value, so a client can fetch only devices changed
        /// after a known time.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "tasks/{taskId}/modifieddevices?modifyStartTime={modifyStartTime}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<Device>> GetModifiedDevicesAttachedToTask(string taskId, DateTime modifyStartTime);

        /// <summary>
        /// The literal tasks/devices route is matched before tasks/{taskId}, and the device comes
        /// from the query.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "tasks/devices?deviceId={deviceId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<Task>> GetTasksForDevice(string deviceId);

        /// <summary>
        /// As with the other custom field routes, the first variable segment holds a customer id.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "tasks/{customerId}/CustomerToTaskCustom", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<CustomerToTaskCustom>> GetCustomFieldsFromCustomerToTask(string customerId);

        [WebInvoke(Method = "PUT", UriTemplate = "tasks/attachusergroup?customerId={customerId}&taskName={taskName}&sheduleString={sheduleString}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueBool AttachUserGroupToShiftByName(string customerId, string taskName, string userGroup, string sheduleString);

        #endregion

        #region Schedules
        /// <summary>
        /// scheduleId comes from the path, while customerId and entity are wrapped body elements,
        /// the same split as PutTask.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "schedules/{scheduleId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Wrapped)]
        NCheckServiceReturnValueLong PutSchedule(string customerId, string scheduleId, Schedule entity);

        /// <summary>
        /// Both ids come from the query under the literal delete segment.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "schedules/delete/?customerId={customerId}&scheduleId={scheduleId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue DeleteSchedule(string customerId, string scheduleId);

        /// <summary>
        /// This returns one Schedule by its path id.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "schedules/{scheduleId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<Schedule> GetSchedule(string scheduleId);

        /// <summary>
        /// loadExpired is a bool query value that is passed alongside the paging values.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "schedules?startIndex={startIndex}&count={count}&loadExpired={loadExpired}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<Schedule>> GetScheduleRange(int startIndex, int count, bool loadExpired);
        #endregion

        #region ScheduleItems
        /// <summary>
        /// scheduleItemId comes from the path, while customerId and entity are wrapped body
        /// elements.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "scheduleitems/{scheduleItemId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Wrapped)]
        NCheckServiceReturnValueLong PutScheduleItem(string customerId, string scheduleItemId, ScheduleItem entity);

        /// <summary>
        /// Both ids come from the query under the literal delete segment, mirroring DeleteSchedule.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "scheduleitems/delete/?customerId={customerId}&scheduleItemId={scheduleItemId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue DeleteScheduleItem(string customerId, string scheduleItemId);


        /// <summary>
        /// This returns one ScheduleItem by its path id.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "scheduleitems/{scheduleItemId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<ScheduleItem> GetScheduleItem(string scheduleItemId);

        /// <summary>
        /// All six filters are numeric query values that WCF must be able to parse, and startIndex
        /// and count page the matching items.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "scheduleitems?startIndex={startIndex}&count={count}&scheduleId={scheduleId}&cycleNumber={cycleNumber}&dayNumber={dayNumber}&userId={userId}&userGrpId={userGrpId}&shiftId={shiftId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<ScheduleItem>> GetScheduleItemsRange(int startIndex, int count, long scheduleId, int cycleNumber, int dayNumber, long userId, long userGrpId, long shiftId);

        /// <summary>
        /// The ExportableScheduleItem list returned here is the same element type that
        /// ImportRosterItems accepts, so an export can be fed back in.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "scheduleitems/export?scheduleId={scheduleId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<ExportableScheduleItem>> GetExportRosterItems(long scheduleId);

        /// <summary>
        /// scheduleName comes from the path, while schedule and scheduleItems are two wrapped body
        /// elements. The int wrapper returns a count.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "scheduleitems/import/{scheduleName}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Wrapped)]
        NCheckServiceReturnValueInt ImportRosterItems(string scheduleName, Schedule schedule, List<ExportableScheduleItem> scheduleItems);

        #endregion

        #region User group

        /// <summary>
        /// The group id comes from the path and the UserGroup from the Bare body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "usergroups/{userGroupId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueLong PutUserGroup(string userGroupId, UserGroup entity);

        /// <summary>
        /// A DELETE on the single group path removes it.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "usergroups/{userGroupId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue DeleteUserGroup(string userGroupId);

        /// <summary>
        /// For GET, two-segment literals such as range, count, rangebycustomer, allusers,
        /// usersfilter, usersCount, users, userbycode and shedule are matched before this variable
        /// segment.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "usergroups/{userGroupId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<UserGroup> GetUserGroup(string userGroupId);

        /// <summary>
        /// The name is a path segment under byname, so characters such as slashes must be escaped.
        /// No customer key is taken.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "usergroups/byname/{userGroupName}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<UserGroup> GetUserGroupByName(string userGroupName);

        /// <summary>
        /// This is obsolete for compiled callers, but its route is still served.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "usergroups/range?startIndex={startIndex}&count={count}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        [Obsolete("Use GetUserGroupRangeWithRole")]
        NCheckServiceReturnValue<IList<UserGroup>> GetUserGroupRange(int startIndex, int count);

        /// <summary>
        /// This sits under its own root and adds a customer and a role string to the paging values.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "usergrouprangewithrole/range?customerId={customerId}&startIndex={startIndex}&count={count}&role={role}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<UserGroup>> GetUserGroupRangeWithRole(string customerId, int startIndex, int count, string role);


        /// <summary>
        /// This shares usergroups/count with GetUserGroupCountByCustomerId, which differs only by
        /// its customerId query.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "usergroups/count", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt UserGroupCount();

        /// <summary>
        /// This returns UserGroupWithTasks items rather than plain UserGroup.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "usergroups/rangebycustomer?customerId={customerId}&startIndex={startIndex}&count={count}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<UserGroupWithTasks>> GetUserGroupRangeByCustomerId(string customerId, int startIndex, int count);

        /// <summary>
        /// This is the total for paging GetUserGroupRangeByCustomerId.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "usergroups/count?customerId={customerId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt GetUserGroupCountByCustomerId(string customerId);

        /// <summary>
        /// GET on the bare usergroups path with a query selects this call, and the role string
        /// filters the groups.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "usergroups?customerId={customerId}&role={role}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<UserGroupWithTasks>> GetUserGroupByRole(string customerId, string role);

        /// <summary>
        /// Policy names form the Bare body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "usergroups/{userGroupId}/idpolicies", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue AttachIdPoliciesToUserGroup(string userGroupId, IList<string> policyNames);

        /// <summary>
        /// The policy name list travels in the DELETE body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "usergroups/{userGroupId}/idpolicies", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue DetachIdPoliciesFromUserGroup(string userGroupId, IList<string> policyNames);

        /// <summary>
        /// This returns the policies attached to the group.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "usergroups/{userGroupId}/idpolicies", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<IdPolicy>> GetAttachedIdPoliciesToUserGroup(string userGroupId);

        /// <summary>
        /// The user ids are the Bare body of the PUT.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "usergroups/{userGroupId}/users", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue AttachUsersToUserGroup(string userGroupId, IList<long> userIds);

        /// <summary>
        /// restrictToOne is a string, not a bool, so WCF passes its text unparsed. The user id list
        /// is the Bare body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "usergroups/users?userGroupId={userGroupId}&restrictToOne={restrictToOne}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue AttachUsersToUserGroupFlagged(string userGroupId, string restrictToOne, IList<long> userIds);

        /// <summary>
        /// The group name and all user names come from the query, so userNames is one string that
        /// the implementation splits, and the whole thing must be URL-encoded.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "usergroups/usersbyname?userGroupName={userGroupName}&userNames={userNames}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue AttachUsersToUserGroupByName(string userGroupName, string userNames);


        /// <summary>
        /// Detaching is a Wrapped PUT to the delete segment, so userIds is a named element inside
        /// the operation wrapper.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "usergroups/{userGroupId}/users/delete", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Wrapped)]
        NCheckServiceReturnValue DetachUsersFromUserGroup(string userGroupId, IList<long> userIds);

        /// <summary>
        /// This takes the same query keys as GetUsersOnlineStatus and returns the same
        /// ActiveUserView type, with userGroupIds again packed into one string.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "usergroups/allusers?customerId={customerId}&userGroupIds={userGroupIds}&startIndex={startIndex}&count={count}&sortPorperty={sortPorperty}&updatedAfter={updatedAfter}&isDescending={isDescending}&loadImage={loadImage}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<ActiveUserView>> GetAttachedUsersToUserGroups(string customerId, string userGroupIds, int startIndex, int count, string sortPorperty, DateTime updatedAfter, Boolean isDescending, Boolean loadImage = false);

        /// <summary>
        /// filterField and value are both strings, so the field to match is chosen at run time by
        /// name.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "usergroups/usersfilter?customerId={customerId}&userGroupIds={userGroupIds}&filterField={filterField}&value={value}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<User>> GetAttachedUsersToUserGroupsByFilter(string customerId, string userGroupIds, string filterField, string value);

        /// <summary>
        /// The loadImage default, the text False, applies only to callers compiled against the
        /// interface.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "usergroups/usersCount?customerId={customerId}&userGroupIds={userGroupIds}&loadImage={loadImage}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt GetAttachedUsersCountToUserGroups(string customerId, string userGroupIds, string loadImage = "False");

        /// <summary>
        /// The defaults -1 for userGroupIds and False for loadImage apply only to in-process
        /// callers, not to values bound from a request.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "usergroups/users?userName={userName}&userGroupIds={userGroupIds}&loadImage={loadImage}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<User> GetUserByUserName(string userName, string userGroupIds = "-1", string loadImage = "False");

        /// <summary>
        /// This looks up a single user by code under the literal userbycode segment.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "usergroups/userbycode?empCode={empCode}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<User> GetUserByEmpCode(string empCode);

        /// <summary>
        /// As with the other custom field routes, the first variable segment holds a customer id.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "usergroups/{customerId}/CustomerToUserGroupCustom", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<CustomerToUserGroupCustom>> GetCustomFieldsFromCustomerToUserGroup(string customerId);

        /// <summary>
        /// The name comes from the query, and the bool wrapper reports the check result.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "usergroups/users/loginname?customerId={customerId}&userName={userName}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueBool IsUniqueUserName(string customerId, string userName);

        /// <summary>
        /// The value to check is a byte array sent as the Bare body of a PUT, so it does not appear
        /// in the URL.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "users/uniquerfid?customerId={customerId}&userId={userId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueBool IsUniqueRfid(string customerId, string userId, byte[] password);

        /// <summary>
        /// This has the same shape as IsUniqueRfid on the uniquebarcode route.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "users/uniquebarcode?customerId={customerId}&userId={userId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueBool IsUniqueBarcode(string customerId, string userId, byte[] password);

        /// <summary>
        /// This check is scoped by a user group rather than a customer.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "usergroups/users/customfields?stringField1Value={stringField1Value}&userGroupId={userGroupId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueBool IsUniqueUserCustomStringField1(string stringField1Value, string userGroupId);

        /// <summary>
        /// This reads TaskToUserGroupShedule rows for a task within a customer.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "usergroups/shedule?customerId={customerId}&taskId={taskId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<TaskToUserGroupShedule>> GetUserGroupToTaskShedule(string customerId, string taskId);

        /// <summary>
        /// This is Wrapped with one parameter, so the list must be a shedule element inside the
        /// operation wrapper.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "usergroups/shedule", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Wrapped)]
        NCheckServiceReturnValue SetUserGroupToTaskShedule(IList<TaskToUserGroupShedule> shedule);

        #endregion

        #region Users

        /// <summary>
        /// The user id comes from the path and the User from the Bare body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "users/{userId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueLong PutUser(string userId, User entity);

        /// <summary>
        /// A whole User entity is the body, so the implementation reads the status it needs from
        /// it. The result is a bool wrapper.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "users/status/{userId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueBool ChangeUserBlockedStatus(string userId, User entity);


        /// <summary>
        /// A DELETE on the single user path removes the user.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "users/{userId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue DeleteUser(string userId);

        /// <summary>
        /// For GET, two-segment literals range, count, rangebycustomer and rangewithparams are
        /// matched before this variable segment.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "users/{userId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<User> GetUser(string userId);

        /// <summary>
        /// The three-segment literal info/params path keeps this route apart from users/{userId}.
        /// loadRestrictedLocations is a bool query value.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "users/info/params?userName={userName}&deviceCode={deviceCode}&loadRestrictedLocations={loadRestrictedLocations}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<ActiveUserView> GetUserWithInfo(string userName, string deviceCode, bool loadRestrictedLocations);

        /// <summary>
        /// This is obsolete for compiled callers, while its route remains served.
        /// </summary>
        [Obsolete("Use GetUserRangewithParams")]
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "users/range?startIndex={startIndex}&count={count}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<User>> GetUserRange(int startIndex, int count);

        /// <summary>
        /// The four load flags are bool query values, each of which must parse.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "users/rangewithparams?customerId={customerId}&startIndex={startIndex}&count={count}&loadStatus={loadStatus}&loadImage={loadImage}&loadBlocked={loadBlocked}&loadDeleted={loadDeleted}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<User>> GetUserRangeWithParams(string customerId, int startIndex, int count, Boolean loadStatus, Boolean loadImage, Boolean loadBlocked, Boolean loadDeleted);

        /// <summary>
        /// This shares users/count with GetUserCountByCustomerId, which differs by its customerId
        /// query.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "users/count", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt UserCount();

        /// <summary>
        /// This is customer-scoped paging, and GetUserCountByCustomerId gives its total.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "users/rangebycustomer?customerId={customerId}&startIndex={startIndex}&count={count}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<User>> GetUserRangeByCustomerId(string customerId, int startIndex, int count);

        /// <summary>
        /// This is the total for paging GetUserRangeByCustomerId.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "users/count?customerId={customerId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt GetUserCountByCustomerId(string customerId);

        /// <summary>
        /// All six values, image included, arrive as query text, so they must be URL-encoded and
        /// are limited by the length of the URL.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "users/idrecords?customerId={customerId}&userId={userId}&idRecordId={idRecordId}&identificationValue={identificationValue}&identificationType={identificationType}&image={image}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueBool CanAttachIdentificationRecord(string customerId, string userId, string idRecordId, string identificationValue, string identificationType, string image);

        /// <summary>
        /// userId comes from the path, and the record list is a named element in the wrapped body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "users/{userId}/idrecords", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Wrapped)]
        NCheckServiceReturnValue AttachIdentificationRecordsToUser(string userId, IList<IdentificationRecord> records);

        /// <summary>
        /// Detaching is a Wrapped PUT to the delete segment, with the Int64 id list as a named body
        /// element.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "users/{userId}/idrecords/delete", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Wrapped)]
        NCheckServiceReturnValue DetachIdentificationRecordsFromUser(string userId, IList<Int64> identificationRecordIds);

        /// <summary>
        /// identificationType is an int body element, so this removes records by type rather than
        /// by id.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "users/{userId}/idrecords/delete/idType", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Wrapped)]
        NCheckServiceReturnValue DetachIdentificationTypeFromUser(string userId, int identificationType);

        /// <summary>
        /// loadImages is a bool query value on the same path that the attach call uses.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "users/{userId}/idrecords?loadImages={loadImages}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<IdentificationRecord>> GetAttachedIdentificationRecordsToUser(string userId, bool loadImages);

        /// <summary>
        /// The user comes from the query on a DELETE with a trailing slash, and the bool wrapper
        /// reports the result.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "users/idrecords/?userId={userId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueBool ClearIdentificationRecords(string userId);

        /// <summary>
        /// This returns the groups the user belongs to.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "users/{userId}/usergroups", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<UserGroup>> GetAttachedUserGroupsToUser(string userId);

        /// <summary>
        /// As with the other custom field routes, the first variable segment holds a customer id.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "users/{customerId}/CustomerToUserCustom", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<CustomerToUserCustom>> GetCustomFieldsFromCustomerToUser(string customerId);

        /// <summary>
        /// Both ids come from the query, and the result is an int wrapper rather than the plain
        /// wrapper DeleteUser returns.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "users/customdelete/?customerId={customerId}&userId={userId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt CustomDeleteUser(string customerId, string userId);

        /// <summary>
        /// The user name comes from the path and the password bytes are the Bare body. The matched
        /// User is returned in the wrapper.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "users/{userName}/validate", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<User> UserValidation(string userName, byte[] password);

        /// <summary>
        /// userId comes from the path, while password and deviceId are two wrapped body elements.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "users/{userId}/personelDevices", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Wrapped)]
        NCheckServiceReturnValueBool AttachPersonnelDeviceToUser(string userId, string password, string deviceId);

        /// <summary>
        /// deviceId comes from the query on the same path that the attach call uses for PUT.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "users/{userId}/personelDevices?deviceId={deviceId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueBool IsPersonnelDeviceAttachedToUser(string userId, string deviceId);


        /// <summary>
        /// deviceId and biometric are wrapped body elements, and userId comes from the path.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "users/{userId}/markAttendance", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Wrapped)]
        NCheckServiceReturnValueBool MarkAttendanceFromDevice(string userId, string deviceId, string biometric);

        /// <summary>
        /// This is a bulk delete scoped by customer, and the int wrapper returns a count.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "users/deleteall?customerId={customerId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt DeleteAllUsers(string customerId);

        /// <summary>
        /// This has the same shape as DeleteAllUsers, on the identificationrecords root.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "identificationrecords/deleteall?customerId={customerId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt DeleteAllIdentificationRecords(string customerId);
        #endregion

        #region Reports

        /// <summary>
        /// The per-user report calls take taskId before userId and the all-user ones take
        /// userGroupId before taskId. Binding is by name, so the order matters only to in-process
        /// callers.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "reports/logwithlocation?customerId={customerId}&taskId={taskId}&userId={userId}&userGroupId={userGroupId}&start={start}&end={end}&startIndex={startIndex}&count={count}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<EventLogView>> GetLogReportWithLocation(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end, int startIndex, int count);

        /// <summary>
        /// This takes the same filters as GetLogReportWithLocation, without paging.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "reports/logwithlocation/count?customerId={customerId}&taskId={taskId}&userId={userId}&userGroupId={userGroupId}&start={start}&end={end}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt GetLogReportWithLocationCount(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end);

        /// <summary>
        /// This is paged over EventLogViewWithFirstAndMatchingLastEvents rows, with the count route
        /// below.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "reports/raweventreport?customerId={customerId}&taskId={taskId}&userId={userId}&userGroupId={userGroupId}&start={start}&end={end}&startIndex={startIndex}&count={count}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<EventLogViewWithFirstAndMatchingLastEvents>> GetRawEventReportForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end, int startIndex, int count);

        /// <summary>
        /// This is the total for paging the raw event report.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "reports/raweventreport/count?customerId={customerId}&taskId={taskId}&userId={userId}&userGroupId={userGroupId}&start={start}&end={end}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt GetRawEventReportRowCountForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end);

        /// <summary>
        /// This is paged, and GetDailyAttendanceReportRowCountForUser takes the matching filters.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "reports/dailyattendantreport?customerId={customerId}&taskId={taskId}&userId={userId}&userGroupId={userGroupId}&start={start}&end={end}&startIndex={startIndex}&count={count}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<UserWorkingDetailsView>> GetDailyAttendanceReportForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end, int startIndex, int count);

        /// <summary>
        /// This returns UserWorkSheetDetailsViewDataWrapper rows for the same filters as the daily
        /// attendance call.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "reports/dailyworksheetreport?customerId={customerId}&taskId={taskId}&userId={userId}&userGroupId={userGroupId}&start={start}&end={end}&startIndex={startIndex}&count={count}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<UserWorkSheetDetailsViewDataWrapper>> GetDailyWorkSheetReportForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end, int startIndex, int count);

        /// <summary>
        /// This is the total for the daily attendance report per user.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "reports/dailyattendantreport/count?customerId={customerId}&taskId={taskId}&userId={userId}&userGroupId={userGroupId}&start={start}&end={end}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt GetDailyAttendanceReportRowCountForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end);

        /// <summary>
        /// This is the total for the daily worksheet report per user.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "reports/dailyworksheetreport/count?customerId={customerId}&taskId={taskId}&userId={userId}&userGroupId={userGroupId}&start={start}&end={end}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt GetDailyWorkSheetReportRowCountForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end);

        /// <summary>
        /// This is the all-users form, keyed by group and task without a user id.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "reports/dailyattendantreportall?customerId={customerId}&userGroupId={userGroupId}&taskId={taskId}&start={start}&end={end}&startIndex={startIndex}&count={count}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<UserWorkingDetailsView>> GetDailyAttendanceReportForAllUsers(string customerId, string userGroupId, string taskId, DateTime start, DateTime end, int startIndex, int count);

        /// <summary>
        /// This is the all-users worksheet form with the same key order as the call above.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "reports/dailyworksheetreportall?customerId={customerId}&userGroupId={userGroupId}&taskId={taskId}&start={start}&end={end}&startIndex={startIndex}&count={count}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<UserWorkSheetDetailsViewDataWrapper>> GetDailyWorkSheetReportForAllUsers(string customerId, string userGroupId, string taskId, DateTime start, DateTime end, int startIndex, int count);

        /// <summary>
        /// This is the total for the all-users daily attendance report.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "reports/dailyattendantreportall/count?customerId={customerId}&userGroupId={userGroupId}&taskId={taskId}&start={start}&end={end}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt GetDailyAttendanceReportRowCountForAllUsers(string customerId, string userGroupId, string taskId, DateTime start, DateTime end);

        /// <summary>
        /// This is the total for the all-users daily worksheet report.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "reports/dailyworksheetreportall/count?customerId={customerId}&userGroupId={userGroupId}&taskId={taskId}&start={start}&end={end}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt GetDailyWorkSheetReportRowCountForAllUsers(string customerId, string userGroupId, string taskId, DateTime start, DateTime end);

        /// <summary>
        /// This weekly report has the same parameters as the daily one on its own route.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "reports/weeklyattendantreport?customerId={customerId}&taskId={taskId}&userId={userId}&userGroupId={userGroupId}&start={start}&end={end}&startIndex={startIndex}&count={count}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<UserWorkingDetailsView>> GetWeeklyAttendanceReportForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end, int startIndex, int count);

        /// <summary>
        /// This is the total for the weekly attendance report per user.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "reports/weeklyattendantreport/count?customerId={customerId}&taskId={taskId}&userId={userId}&userGroupId={userGroupId}&start={start}&end={end}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt GetWeeklyAttendanceReportRowCountForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end);

        /// <summary>
        /// This is the all-users weekly form.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "reports/weeklyattendantreportall?customerId={customerId}&userGroupId={userGroupId}&taskId={taskId}&start={start}&end={end}&startIndex={startIndex}&count={count}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<UserWorkingDetailsView>> GetWeeklyAttendanceReportForAllUsers(string customerId, string userGroupId, string taskId, DateTime start, DateTime end, int startIndex, int count);

        /// <summary>
        /// This is the total for the all-users weekly report.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "reports/weeklyattendantreportall/count?customerId={customerId}&userGroupId={userGroupId}&taskId={taskId}&start={start}&end={end}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt GetWeeklyAttendanceReportRowCountForAllUsers(string customerId, string userGroupId, string taskId, DateTime start, DateTime end);

        /// <summary>
        /// This monthly report has the same parameters as the daily and weekly ones.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "reports/monthlyattendantreport?customerId={customerId}&taskId={taskId}&userId={userId}&userGroupId={userGroupId}&start={start}&end={end}&startIndex={startIndex}&count={count}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<UserWorkingDetailsView>> GetMonthlyAttendanceReportForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end, int startIndex, int count);

        /// <summary>
        /// This is the total for the monthly attendance report per user.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "reports/monthlyattendantreport/count?customerId={customerId}&taskId={taskId}&userId={userId}&userGroupId={userGroupId}&start={start}&end={end}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt GetMonthlyAttendanceReportRowCountForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end);

        /// <summary>
        /// This is the all-users monthly form.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "reports/monthlyattendantreportall?customerId={customerId}&userGroupId={userGroupId}&taskId={taskId}&start={start}&end={end}&startIndex={startIndex}&count={count}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<UserWorkingDetailsView>> GetMonthlyAttendanceReportForAllUsers(string customerId, string userGroupId, string taskId, DateTime start, DateTime end, int startIndex, int count);

        /// <summary>
        /// This is the total for the all-users monthly report.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "reports/monthlyattendantreportall/count?customerId={customerId}&userGroupId={userGroupId}&taskId={taskId}&start={start}&end={end}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt GetMonthlyAttendanceReportRowCountForAllUsers(string customerId, string userGroupId, string taskId, DateTime start, DateTime end);

        /// <summary>
        /// This custom-period report takes the same parameters as the fixed-period ones.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "reports/customattendantreport?customerId={customerId}&taskId={taskId}&userId={userId}&userGroupId={userGroupId}&start={start}&end={end}&startIndex={startIndex}&count={count}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<UserWorkingDetailsView>> GetCustomAttendanceReportForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end, int startIndex, int count);

        /// <summary>
        /// This is the total for the custom report per user.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "reports/customattendantreport/count?customerId={customerId}&taskId={taskId}&userId={userId}&userGroupId={userGroupId}&start={start}&end={end}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt GetCustomAttendanceReportRowCountForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end);

        /// <summary>
        /// This is the all-users custom-period form.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "reports/customattendantreportall?customerId={customerId}&userGroupId={userGroupId}&taskId={taskId}&start={start}&end={end}&startIndex={startIndex}&count={count}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<UserWorkingDetailsView>> GetCustomAttendanceReportForAllUsers(string customerId, string userGroupId, string taskId, DateTime start, DateTime end, int startIndex, int count);

        /// <summary>
        /// This is the total for the all-users custom report.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "reports/customattendantreportall/count?customerId={customerId}&userGroupId={userGroupId}&taskId={taskId}&start={start}&end={end}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt GetCustomAttendanceReportRowCountForAllUsers(string customerId, string userGroupId, string taskId, DateTime start, DateTime end);

        /// <summary>
        /// This adds two long limits, a bool and an int averageBy to the usual filters, all from
        /// the query, and it has no companion count call.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "reports/productivityreport?customerId={customerId}&taskId={taskId}&userId={userId}&userGroupId={userGroupId}&start={start}&end={end}&startIndex={startIndex}&count={count}&earlyArrivalMax={earlyArrivalMax}&lateDepartureMax={lateDepartureMax}&isFlexibleHour={isFlexibleHour}&averageBy={averageBy}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<UserProductivityDetailsView>> GetProductivityReport(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end, int startIndex, int count, long earlyArrivalMax, long lateDepartureMax, bool isFlexibleHour, int averageBy);

        /// <summary>
        /// The ReportSheduleView is the Bare body and is returned in the wrapper, unlike the long
        /// id most Put calls return.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "reports/schedules/{scheduleId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<ReportSheduleView> PutReportSchedule(string scheduleId, ReportSheduleView entity);

        /// <summary>
        /// A DELETE on the schedule path removes it.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "reports/schedules/{scheduleId}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue DeleteReportSchedule(string scheduleId);

        /// <summary>
        /// This is paged within a customer, and there is no count call.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "reports/schedules?customerId={customerId}&startIndex={startIndex}&count={count}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<ReportSheduleView>> GetReportSchedules(string customerId, int startIndex, int count);

        /// <summary>
        /// The route literal is sbsenteereport, and clients must use that spelling. The key order
        /// here is userId, userGroupId, then taskId.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "reports/sbsenteereport?customerId={customerId}&userId={userId}&userGroupId={userGroupId}&taskId={taskId}&start={start}&end={end}&startIndex={startIndex}&count={count}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<ReportAbsenteeView>> GetAbsenteeReport(string customerId, string userId, string userGroupId, string taskId, DateTime start, DateTime end, int startIndex, int count);

        /// <summary>
        /// This is the total for the absentee report.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "reports/sbsenteereport/count?customerId={customerId}&userId={userId}&userGroupId={userGroupId}&taskId={taskId}&start={start}&end={end}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt GetAbsenteeReportRowCount(string customerId, string userId, string userGroupId, string taskId, DateTime start, DateTime end);

        /// <summary>
        /// This takes the same key order as the absentee report.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "reports/latecheckoutreport?customerId={customerId}&userId={userId}&userGroupId={userGroupId}&taskId={taskId}&start={start}&end={end}&startIndex={startIndex}&count={count}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<ReportLateCheckoutView>> GetLateCheckoutReport(string customerId, string userId, string userGroupId, string taskId, DateTime start, DateTime end, int startIndex, int count);

        /// <summary>
        /// This is the total for the late checkout report.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "reports/latecheckoutreport/count?customerId={customerId}&userId={userId}&userGroupId={userGroupId}&taskId={taskId}&start={start}&end={end}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt GetLateCheckoutReportRowCount(string customerId, string userId, string userGroupId, string taskId, DateTime start, DateTime end);

        /// <summary>
        /// This takes the same key order as the late checkout report.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "reports/latecheckinreport?customerId={customerId}&userId={userId}&userGroupId={userGroupId}&taskId={taskId}&start={start}&end={end}&startIndex={startIndex}&count={count}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<IList<ReportLateCheckinView>> GetLateCheckinReport(string customerId, string userId, string userGroupId, string taskId, DateTime start, DateTime end, int startIndex, int count);

        /// <summary>
        /// This is the total for the late check-in report.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "reports/latecheckinreport/count?customerId={customerId}&userId={userId}&userGroupId={userGroupId}&taskId={taskId}&start={start}&end={end}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValueInt GetLateCheckinReportRowCount(string customerId, string userId, string userGroupId, string taskId, DateTime start, DateTime end);
        #endregion

        #region Applications

        /// <summary>
        /// The InitRequest is the Bare body, and an InitReply is returned.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "application/init", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<InitReply> InitSession(InitRequest request);

        /// <summary>
        /// This is a PUT with no parameters, so no body is read, and it returns the same InitReply
        /// type as InitSession.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "application/initmatcher", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<InitReply> InitMatcher();

        /// <summary>
        /// This has the same shape as InitMatcher on the clearmatcher route.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "application/clearmatcher", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<InitReply> ClearMatcher();

        /// <summary>
        /// The StatusRequest is the Bare body, and a StatusReply is returned.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "application/statusupdate", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<StatusReply> PerformHeartBeat(StatusRequest request);

        /// <summary>
        /// This is a PUT with no parameters, returning a StatusReply like the heartbeat.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "application/userstats", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<StatusReply> GetUserStats();

        /// <summary>
        /// This has the same shape as GetUserStats, on the devicestats route.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "application/devicestats", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<StatusReply> GetDeviceStats();

        /// <summary>
        /// This has the same shape as GetUserStats, on the peripheralstats route.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "application/peripheralstats", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        NCheckServiceReturnValue<StatusReply> GetPeripheralStats();

        /// <summary>
        /// This is a GET, so every value comes from the query, with smtpPort as a string. Wrapped
        /// style then affects only the response wrapper.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "RoutineJob?customerId={customerId}&smtpAddress={smtpAddress}&smtpPort={smtpPort}&smtpLoginName={smtpLoginName}&smtpPassword={smtpPassword}&fromAddress={fromAddress}&toAddress={toAddress}&enableSsl={enableSsl}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Wrapped)]
        NCheckServiceReturnValueBool SendTestEmail(string customerId, string smtpAddress, string smtpPort, string smtpLoginName, string smtpPassword, string fromAddress, string toAddress, bool enableSsl);

        #endregion

        #region Biometric

        /// <summary>
        /// All nine parameters are wrapped body elements, because the template names none of them.
        /// timeStamp and the location strings are part of that body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "SelfEnroll", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Wrapped)]
        NCheckServiceReturnValue<TaskEnrollEventData> SelfEnroll(string customerId, string deviceId, string deviceCode, DateTime timeStamp, User knownUserData, IList<IdentificationTypeValuePair> idData, string locLat, string locLon, string address);

        /// <summary>
        /// This adds idType and locAlt to the SelfEnroll body, so clients must send those extra
        /// elements.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "SelfEnrollWithIdType", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Wrapped)]
        NCheckServiceReturnValue<TaskEnrollEventData> SelfEnrollWithIdType(string customerId, string deviceId, string deviceCode, DateTime timeStamp, User knownUserData, IdentificationType idType, IList<IdentificationTypeValuePair> idData, string locLat, string locLon, string address, string locAlt);

        /// <summary>
        /// This takes the SelfEnrollWithIdType body without idType, with a userId element added.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "VerifyUser", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Wrapped)]
        NCheckServiceReturnValue<TaskEnrollEventData> VerifyUser(string customerId, string deviceId, string deviceCode, string userId, DateTime timeStamp, User knownUserData, IList<IdentificationTypeValuePair> idData, string locLat, string locLon, string address, string locAlt);

        /// <summary>
        /// This returns a single SyncEventData, while SyncOfflineEventLogs returns a list. It is
        /// obsolete for compiled callers, and the route is still served.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "eventlogs/{customerId}/offlinerecords", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Wrapped)]
        [Obsolete("Method is deprecated, please use SyncOfflineEventLogs instead.")]
        NCheckServiceReturnValue<SyncEventData> SyncEventLogs(string customerId, string deviceId, string deviceCode, string dbGuid, IList<OfflineEventLogData> records);

        /// <summary>
        /// customerId comes from the path, and the device keys, dbGuid and records are wrapped body
        /// elements. The result is one SyncEventData list.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "eventlogs/{customerId}/offlinelogs", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Wrapped)]
        NCheckServiceReturnValue<List<SyncEventData>> SyncOfflineEventLogs(string customerId, string deviceId, string deviceCode, string dbGuid, IList<OfflineEventLogData> records);

        /// <summary>
        /// The single record is a named element in the wrapped body, under a root that has no
        /// customer segment.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "apieventlogs/apilogs", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Wrapped)]
        NCheckServiceReturnValue<SyncEventData> SyncAPIEventLogs(OfflineEventLogData record);

        /// <summary>
        /// customerId comes from the path, and deviceId and dbGuid are wrapped body elements.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "eventlogs/{customerId}/offlinerecords/id", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Wrapped)]
        NCheckServiceReturnValueBool SetOfflineId(string customerId, string deviceId, string dbGuid);

        /// <summary>
        /// customerId and deviceCode come from the query, and role, timeStamp, knownUserData and
        /// idData are wrapped body elements.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "UserGroupRoleBasedLogin?customerId={customerId}&deviceCode={deviceCode}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Wrapped)]
        NCheckServiceReturnValue<UserGroupRoleBasedLoginEventData> UserGroupRoleBasedLogin(string customerId, string deviceCode, UserGroupRole role, DateTime timeStamp, User knownUserData, IList<IdentificationTypeValuePair> idData);

        /// <summary>
        /// This has the same parameter shape as UserGroupRoleBasedLogin, on the webAdminLogin
        /// route.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "webAdminLogin?customerId={customerId}&deviceCode={deviceCode}", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Wrapped)]
        NCheckServiceReturnValue<UserGroupRoleBasedLoginEventData> WebAdminLogin(string customerId, string deviceCode, UserGroupRole role, DateTime timeStamp, User knownUserData, IList<IdentificationTypeValuePair> idData);

        /// <summary>
        /// This is the call that MatchUser's obsolete notice names. It returns a bool instead of a
        /// user list, and every parameter is a wrapped body element.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "isduplicatemodality", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Wrapped)]
        NCheckServiceReturnValueBool IsDuplicateModality(string customerId, string deviceCode, string userId, IList<IdentificationTypeValuePair> idData, bool errorModaltiyAdd);

        /// <summary>
        /// The paging values startIndex and count travel in the wrapped body of a PUT, not in the
        /// query as other range calls do.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "getsimillarerrormodalities", RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Wrapped)]
        NCheckServiceReturnValue<IList<ErrorModality>> GetSimillarToUserErrorModalityRangeByCustomerId(string customerId, string userId, IdentificationType idType, int startIndex, int count);

        /// <summary>
        /// With a Stream parameter, WCF hands the raw request body to the method without
        /// deserialising it, so the format of the list is parsed inside the implementation, and the
        /// Stream must be the only body parameter.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "userListUpload", Method = "POST")]
        NCheckServiceReturnValue<ImportUserStats> UploadUserList(Stream input);
        
        void ResetCredentials(string uName = "user", string pwd = "user");

        #endregion
    }
}

/*
 * Declares the storage contract for users and their identification records. It covers adding,
 * updating and paging users, and storing and querying records by user, type or value. It also
 * covers lookups by user name, employee code, template id or device. AddUser reports duplicate
 * login names and employee codes through out flags, and UpdateUser reports duplicate login names,
 * each alongside its bool result. ImportUsers reads users for a customer from a Stream and returns
 * ImportUserStats.
 */
using NCheck.Core.Model;
using System.Collections.Generic;
using System.IO;

namespace NCheck.Infastructure.Interfaces.Repositories
{
    public interface IUserRepository
    {
        long GetFirstUserId();
        long GetLastUserId();
        long GetFirstUserIdByCustomer(long customerId);
        long GetLastUserIdByCustomer(long customerId);
        bool AddUser(User user, out long inertedId, out bool duplicateLoginName, out bool duplicateEmpCode);
        /// <summary>
        /// photoModified defaults to true when the caller leaves it out.
        /// </summary>
        bool UpdateUser(User user, out bool duplicateLoginName, bool photoModified=true);
        bool RemoveUser(long id);
        User GetUser(long id, bool loadImage);
        /// <summary>
        /// Both paging methods are obsolete in favour of GetRangeWithParams, which adds a customer
        /// id and status, image, blocked and deleted flags.
        /// </summary>
        [System.Obsolete("Use GetRangeWithParams")]
        IList<User> GetRangeById(int startIndex, int count);
        [System.Obsolete("Use GetRangeWithParams")]
        IList<User> GetRangeByCustomerId(long customerId, int startIndex, int count);
        IList<User> GetRangeWithParams(long customerId, int startIndex, int count, bool loadStatus, bool loadImage, bool loadBlocked, bool loadDeleted);
        int GetUserCount();
        int GetUserCountByCustomerId(long customerId);

        bool AddIdentificationRecords(IList<IdentificationRecord> records);
        /// <summary>
        /// The two overloads both take a userId, an IdentificationType and a bool, in a different
        /// order, so the call binds by argument order.
        /// </summary>
        IList<IdentificationRecord> GetIdentificationRecords(long userId, bool loadImages, IdentificationType type);
        /// <summary>
        /// The result is keyed by user id, each value holding that user's records.
        /// </summary>
        Dictionary<long, IList<IdentificationRecord>> GetIdentificationRecords(List<long> userIds);
        Dictionary<long, IList<IdentificationRecord>> GetAllIdentificationRecords();
        bool ClearIdentificationRecords(long userId);
        IList<IdentificationRecord> GetIdentificationRecords(long userId, IdentificationType idType, bool loadImages);
        bool RemoveIdentificationRecords(IList<long> identificationRecordIds);


        IList<UserGroup> GetAttachedUserGroups(long userId);
        IList<CustomerToUserCustom> GetCustomerToUserCustomFields(long customerId);

        User GetUserByUserName(string userName);
        /// <summary>
        /// Finds a user by the raw bytes of an identification value of the given type.
        /// </summary>
        User GetUserByIdentificationValue(IdentificationType idType, byte[] identificationValue);
        User GetUserBytemplateId(int userId);
        List<long> GetUserswithPassword();
        byte[] GetUserPhoto(long userId);
        IdentificationRecord GetIdentificationRecord(long identificationRecordId);
        bool SetStatus(long id, long status);
        /// <summary>
        /// Stamps the user's ModifiedDate with the time of a successful check-in (the user table has no
        /// access-date column of its own).
        /// </summary>
        bool SetLatestAccessDate(long id);
        IList<long> GetIdentificationRecordIds(long userId, IdentificationType type);
        ImportUserStats ImportUsers(long customerId, System.IO.Stream input);
        bool HasWebUiPasswrodForAdmin(long custId);
        bool RemoveWebIdentificationRecords(string customerId);
        IList<IdentificationRecord> GetAdminIdentificationRecords();
        bool RemoveAll();
        bool RemoveAllIdentificationRecords();
        IList<GeoLocation> GetAllLocationRestrictions(long userId);
        /// <summary>
        /// Overloaded on the user key, a long id or a string user name, each with a device id.
        /// </summary>
        User GetUserByDeviceId(long userId, long deviceId);
        User GetUserByDeviceId(string userName, long deviceId);
        int[] GetTemplateIds(long knownUserId);
        bool RemoveIdentificationRecordsType(long userId, int idType);
        bool UpdateIdentificationRecord(IdentificationRecord record);
        User GetUserByEmployeeCode(string empCode);
    }
}

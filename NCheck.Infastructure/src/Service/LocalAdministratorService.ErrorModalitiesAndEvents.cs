/*
 * Serves the administrator service's error-modality log and event operations, splitting the work
 * between three repositories: error-modality logs and bulk event clearing go through
 * _eventLoggingRepository, single events and their group and policy links go through
 * _eventsRepository, and user groups and identification records go through _userRepository. Most
 * methods follow one pattern. They parse string ids with Convert.ToInt64, call one repository
 * method and set ReturnCode.Ok. On an exception they log a message plus the exception and set
 * ReturnCode.OperationFailed, so callers read failure from Code instead of catching. The one
 * method with real logic ranks a customer's error modalities by how well each matches a user's
 * identification template, then pages the ranked list.
 */
using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheck.Infastructure.Interfaces.Repositories;
using Module.Utility.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NCheck.Infastructure.Service
{
    public partial class LocalAdministratorService : IAdministratorService
    {
        /// <summary>
        /// Returns a page of error-modality log entries. startIndex and count go to the repository
        /// unchanged, so their meaning is set by GetErrorModalityLogRangeById. On failure
        /// ReturnValue stays unset and only Code reports the error.
        /// </summary>
        public NCheckServiceReturnValue<IList<ErrorModality>> GetErrorModalityRange(int startIndex, int count)
        {
            var returnResult = new NCheckServiceReturnValue<IList<ErrorModality>>();
            try
            {
                returnResult.ReturnValue = _eventLoggingRepository.GetErrorModalityLogRangeById(startIndex, count);
                returnResult.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                // The catch logs a fixed message and then the exception through the Service
                // logger. It returns the partly built result rather than rethrowing, so callers
                // must check Code before using ReturnValue.
                NLogger.GetLogger(ModuleName.Service).LogError("Get error modality log range failed");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                returnResult.Code = ReturnCode.OperationFailed;
            }

            return returnResult;
        }

        /// <summary>
        /// Returns the total number of error-modality log entries, which can be used with
        /// GetErrorModalityRange to work out pages. On failure ReturnValue keeps its initial value,
        /// so a zero is only meaningful when Code is Ok.
        /// </summary>
        public NCheckServiceReturnValueInt ErrorModalityCount()
        {
            var returnResult = new NCheckServiceReturnValueInt();
            try
            {
                returnResult.ReturnValue = _eventLoggingRepository.GetErrorModalityCount();
                returnResult.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("get error modality log count failed");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                returnResult.Code = ReturnCode.OperationFailed;
            }

            return returnResult;
        }

        public NCheckServiceReturnValue<IList<ErrorModality>> GetErrorModalityRangeByCustomerId(string customerId, int startIndex, int count)
        {
            // Applies no identification-type filter of its own: IdentificationType.NotDefined is
            // passed through, and the repository decides what that value selects.
            return ErrorModalityRangeByCustomerId(customerId, IdentificationType.NotDefined, startIndex, count);
        }

        /// <summary>
        /// Shared by the public customer-id query and by
        /// GetSimillarToUserErrorModalityRangeByCustomerId when userId is "-1". Both therefore get
        /// the same repository paging and the same error handling.
        /// </summary>
        private NCheckServiceReturnValue<IList<ErrorModality>> ErrorModalityRangeByCustomerId(string customerId, IdentificationType idType, int startIndex, int count)
        {
            var returnResult = new NCheckServiceReturnValue<IList<ErrorModality>>();
            try
            {
                // Convert.ToInt64 returns 0 for a null string. It throws FormatException for text
                // such as "abc" and OverflowException for a number past the long range; either
                // exception lands in the catch below and yields OperationFailed.
                var pKeyCustomerId = Convert.ToInt64(customerId);
                returnResult.ReturnValue = _eventLoggingRepository.GetErrorModalityLogRangeByCustomerId(pKeyCustomerId, idType, startIndex, count);
                returnResult.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Get error modality log range by customer id failed");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                returnResult.Code = ReturnCode.OperationFailed;
            }

            return returnResult;
        }

        /// <summary>
        /// Returns a customer's error modalities ordered by similarity to one user's stored
        /// identification template of type idType, highest match first. The user must belong to at
        /// least one user group, otherwise Code is InvalidGroup. Unlike the plain customer query,
        /// paging happens here in memory after every modality for the customer has been loaded and
        /// scored, so the cost grows with the customer's total modality count.
        /// </summary>
        public NCheckServiceReturnValue<IList<ErrorModality>> GetSimillarToUserErrorModalityRangeByCustomerId(string customerId, string userId, IdentificationType idType, int startIndex, int count)
        {
            // "-1" means no user, and the call falls back to the unranked customer query with the
            // same paging arguments. This comparison runs before the try block, so userId must not
            // be null.
            if (userId.Equals("-1"))
            {
                return ErrorModalityRangeByCustomerId(customerId, idType, startIndex, count);
            }
            else
            {
                var returnResult = new NCheckServiceReturnValue<IList<ErrorModality>>();
                try
                {
                    //Get users biometric data (watchlist filter, identification)
                    var userGroups = _userRepository.GetAttachedUserGroups(Convert.ToInt64(userId));
                    // A user with no attached groups, or a null group list, is rejected with
                    // InvalidGroup before any identification records or modalities are read.
                    if(userGroups != null && userGroups.Count > 0)
                    {
                        var userIdPk = Convert.ToInt64(userId);
                        var identificationRecords = _userRepository.GetIdentificationRecords(userIdPk, idType, true);

                        var customerIdPk = Convert.ToInt64(customerId);
                        // All of the customer's modalities of idType are loaded with no paging,
                        // because every one must be scored before a page can be cut from the
                        // ranked list.
                        var allModalities = _eventLoggingRepository.GetErrorModalityLogAllByCustomerId(customerIdPk, idType);
                        // If the user has no identification record of this type, the block is
                        // skipped. Code still ends as Ok, but ReturnValue is never assigned, so
                        // the caller gets a success with no list.
                        if(identificationRecords != null && identificationRecords.Count > 0)
                        {
                            //compare to error modalities
                            //get matching score
                            var currentIdentificationRecord = identificationRecords.First();
                            // Only the first identification record is compared, and any further
                            // records are not used. Pairing each score with its modality lets the
                            // list be sorted by score while keeping the entity to return.
                            var scoreAndModalities = new List<ScoreErrorModalityPair>();
                            foreach(var em in allModalities)
                            {
                                // Compares the user's template value with the modality's stored
                                // Data for the given idType. MatchTemplates returns a wrapper
                                // whose Code is checked below and whose ReturnValue holds the
                                // score.
                                var score = MatchTemplates(idType, currentIdentificationRecord.IdentificationValue, em.Data);
                                if (score.Code != ReturnCode.Ok)
                                {
                                    // The warning is logged inside the loop, once for each
                                    // modality whose match result is not Ok, so many failures
                                    // produce many identical lines.
                                    NLogger.GetLogger(ModuleName.Service).LogWarningMessage("Some error modalities couldn't be compared to user, these won't show up on the list");
                                }
                                // The pair is added whether or not the match returned Ok, carrying
                                // whatever ReturnValue that match result holds.
                                scoreAndModalities.Add(new ScoreErrorModalityPair(score.ReturnValue, em));
                            }

                            var modalitiesToReturn = new List<ErrorModality>();

                            // The sort is descending, so the highest scores come first. List.Sort is
                            // not stable, so records with equal scores may come back in any order.
                            scoreAndModalities.Sort((x, y) => y.Score.CompareTo(x.Score));

                            // ToList makes a separate list, so the paging below can replace
                            // sortedMods without changing scoreAndModalities.
                            var sortedMods = scoreAndModalities.ToList();

                            // Paging applies only when neither startIndex nor count is -1; if
                            // either is -1, the whole ranked list is returned. For example, with
                            // 10 scored modalities, startIndex 2 and count 3 return the modalities
                            // ranked third to fifth. startIndex 9 returns just the last one.
                            // startIndex 12 returns an empty list, because Skip and Take stop at
                            // the end without throwing.
                            if (startIndex != -1 && count != -1)
                            {
                                sortedMods = sortedMods.Skip(startIndex).Take(count).ToList();
                            }

                            // The scores are dropped here, and the caller receives only the
                            // modalities in ranked order.
                            foreach (var sm in sortedMods)
                            {
                                modalitiesToReturn.Add(sm.Modality);
                            }

                            returnResult.ReturnValue = modalitiesToReturn;
                        }

                        returnResult.Code = ReturnCode.Ok;
                    }
                    else
                    {
                        returnResult.Code = ReturnCode.InvalidGroup;
                    }
                }
                catch (Exception ex)
                {
                    NLogger.GetLogger(ModuleName.Service).LogError("Get error modality log range by customer id failed");
                    NLogger.GetLogger(ModuleName.Service).LogException(ex);
                    returnResult.Code = ReturnCode.OperationFailed;
                }

                return returnResult;
            }
        }

        /// <summary>
        /// Counts one customer's error-modality log entries using the same id parsing as the range
        /// query. An unparsable id therefore gives OperationFailed rather than a trustworthy count.
        /// </summary>
        public NCheckServiceReturnValueInt GetErrorModalityCountByCustomerId(string customerId)
        {
            var returnResult = new NCheckServiceReturnValueInt();
            try
            {
                var pKeyCustomerId = Convert.ToInt64(customerId);
                returnResult.ReturnValue = _eventLoggingRepository.GetErrorModalityCountByCustomerId(pKeyCustomerId);
                returnResult.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Get error modality log count by customer id failed");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                returnResult.Code = ReturnCode.OperationFailed;
            }

            return returnResult;
        }

        /// <summary>
        /// Empties the modality log through the repository. Code becomes Ok only when
        /// ClearModalitiesLog returns true. A false result is not logged and leaves Code at the
        /// value the constructor gave it, so callers should test for Ok rather than for
        /// OperationFailed.
        /// </summary>
        public NCheckServiceReturnValue ClearAllErrorModalities()
        {
            var returnresult = new NCheckServiceReturnValue();
            try
            {
                var success = _eventLoggingRepository.ClearModalitiesLog();
                if (success)
                    returnresult.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("failed to clear the modalities table");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                returnresult.Code = ReturnCode.OperationFailed;
            }

            return returnresult;
        }

        /// <summary>
        /// Inserts or updates an event. An eventId of "-1" inserts entity, and any other id updates
        /// an existing event. ReturnValue carries the key in both cases, or -1 after an exception.
        /// </summary>
        public NCheckServiceReturnValueLong PutEvent(string eventId, Event entity)
        {
            var returnResult = new NCheckServiceReturnValueLong();

            try
            {
                var pKeyEventId = Convert.ToInt64(eventId);
                if(pKeyEventId != -1)
                {
                    // The stored event is loaded only to confirm that it exists, and the update
                    // writes the caller's entity, not this loaded copy. If no event has this id,
                    // nothing is written, Code keeps its initial value, and ReturnValue still
                    // echoes the parsed id.
                    var eventEntity = _eventsRepository.GetEvent(pKeyEventId);
                    if(eventEntity != null)
                    {
                        if(_eventsRepository.UpdateEvent(entity))
                            returnResult.Code = ReturnCode.Ok;
                    }
                }
                else
                {
                    // AddEvent fills pKeyEventId through its out parameter, replacing -1 with the
                    // new key that ReturnValue then reports. For example, eventId "-1" with a new
                    // key of 57 gives ReturnValue 57 and Code Ok.
                    if (_eventsRepository.AddEvent(entity, out pKeyEventId))
                        returnResult.Code = ReturnCode.Ok;
                }

                returnResult.ReturnValue = pKeyEventId;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Failed to update/insert event entity data");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                // On failure ReturnValue is -1, the same value that requests an insert on input.
                returnResult.ReturnValue = -1;
                returnResult.Code = ReturnCode.OperationFailed;
            }

            return returnResult;
        }

        /// <summary>
        /// Changes only the description of an existing event. Code starts as Ok, so the two fields
        /// answer different questions: Code tells whether an exception occurred, and ReturnValue
        /// tells whether the description was saved.
        /// </summary>
        public NCheckServiceReturnValueBool PutEventDescription(string eventId, string description)
        {
            var returnResult = new NCheckServiceReturnValueBool();
            returnResult.Code = ReturnCode.Ok;

            try
            {
                var pKeyEventId = Convert.ToInt64(eventId);
                // An id of "-1", or an id with no stored event, is not an error. The method
                // returns Code Ok with ReturnValue left at its initial value, and nothing is
                // inserted.
                if (pKeyEventId != -1)
                {
                    var eventEntity = _eventsRepository.GetEvent(pKeyEventId);
                    if (eventEntity != null)
                    {
                        // Here the loaded entity is modified and saved, so the event's other
                        // fields keep their stored values. PutEvent, by contrast, writes the
                        // caller's whole entity.
                        eventEntity.Description = description;
                        if (_eventsRepository.UpdateEvent(eventEntity))
                            returnResult.ReturnValue = true;
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Failed to update/insert event entity data");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                returnResult.ReturnValue = false;
                returnResult.Code = ReturnCode.OperationFailed;
            }

            return returnResult;
        }

        /// <summary>
        /// No "-1" check is made here, so "-1" goes to RemoveEvent like any other key. A false
        /// result from the repository leaves Code at its initial value.
        /// </summary>
        public NCheckServiceReturnValue DeleteEvent(string eventId)
        {
            var returnResult = new NCheckServiceReturnValue();

            try
            {
                var pKeyEventId = Convert.ToInt64(eventId);
                if (_eventsRepository.RemoveEvent(pKeyEventId))
                    returnResult.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Failed to remove event entity data");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                returnResult.Code = ReturnCode.OperationFailed;
            }

            return returnResult;
        }

        /// <summary>
        /// Clears events through _eventLoggingRepository.ClearAllEvents, not through the events
        /// repository that the single-event methods use. Code becomes Ok only when that call
        /// returns true.
        /// </summary>
        public NCheckServiceReturnValue DeleteAllEventLogs()
        {
            var returnResult = new NCheckServiceReturnValue();

            try
            {
                var success = _eventLoggingRepository.ClearAllEvents();
                if (success)
                    returnResult.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Failed to remove event entity data");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                returnResult.Code = ReturnCode.OperationFailed;
            }

            return returnResult;
        }

        /// <summary>
        /// Code is Ok whenever the repository call returns without throwing. Whatever GetEvent
        /// yields for an unknown id, including the null that PutEvent checks for, comes back with
        /// Code Ok.
        /// </summary>
        public NCheckServiceReturnValue<Event> GetEvent(string eventId)
        {
            var returnResult = new NCheckServiceReturnValue<Event>();

            try
            {
                var pKeyEventId = Convert.ToInt64(eventId);
                returnResult.ReturnValue = _eventsRepository.GetEvent(pKeyEventId);
                returnResult.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Failed to get event entity data");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                returnResult.Code = ReturnCode.OperationFailed;
            }

            return returnResult;
        }

        /// <summary>
        /// Works the same way as GetErrorModalityRange but over the events repository, with
        /// startIndex and count passed through unchanged.
        /// </summary>
        public NCheckServiceReturnValue<IList<Event>> GetEventRange(int startIndex, int count)
        {
            var returnResult = new NCheckServiceReturnValue<IList<Event>>();
            try
            {
                returnResult.ReturnValue = _eventsRepository.GetRangeById(startIndex, count);
                returnResult.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Get event log range failed");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                returnResult.Code = ReturnCode.OperationFailed;
            }

            return returnResult;
        }

        /// <summary>
        /// Returns the number of events, for use with GetEventRange when paging. Check Code before
        /// relying on ReturnValue.
        /// </summary>
        public NCheckServiceReturnValueInt EventCount()
        {
            var returnResult = new NCheckServiceReturnValueInt();
            try
            {
                returnResult.ReturnValue = _eventsRepository.GetEventCount();
                returnResult.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("get event log count failed");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                returnResult.Code = ReturnCode.OperationFailed;
            }

            return returnResult;
        }

        /// <summary>
        /// Links the given user groups to an event in one repository call. The event id is not
        /// checked for existence here, and a false repository result leaves Code at its initial
        /// value.
        /// </summary>
        public NCheckServiceReturnValue AttachUserGroupsToEvent(string eventId, IList<long> userGroupIds)
        {
            var returnResult = new NCheckServiceReturnValue();

            try
            {
                var pKeyEventId = Convert.ToInt64(eventId);
                if (_eventsRepository.AttachUserGroups(pKeyEventId, userGroupIds))
                    returnResult.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Failed to update/insert event entity data");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                returnResult.Code = ReturnCode.OperationFailed;
            }

            return returnResult;
        }
        /// <summary>
        /// Removes user-group links from an event. A false repository result leaves Code at its
        /// initial value, and an exception gives OperationFailed.
        /// </summary>
        public NCheckServiceReturnValue DetachUserGroupsFromEvent(string eventId, IList<long> userGroupIds)
        {
            var returnResult = new NCheckServiceReturnValue();

            try
            {
                var pKeyEventId = Convert.ToInt64(eventId);
                if (_eventsRepository.DetachUserGroups(pKeyEventId, userGroupIds))
                    returnResult.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Failed to update/insert event entity data");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                returnResult.Code = ReturnCode.OperationFailed;
            }

            return returnResult;
        }

        /// <summary>
        /// Returns the groups linked through AttachUserGroupsToEvent. These are kept apart from
        /// attendant groups, which have their own repository calls.
        /// </summary>
        public NCheckServiceReturnValue<IList<UserGroup>> GetAttachedUserGroupsToEvent(string eventId)
        {
            var returnResult = new NCheckServiceReturnValue<IList<UserGroup>>();

            try
            {
                var pKeyEventId = Convert.ToInt64(eventId);
                returnResult.ReturnValue = _eventsRepository.GetAttachedUserGroups(pKeyEventId);
                returnResult.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Failed to get attached userGroups entity data");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                returnResult.Code = ReturnCode.OperationFailed;
            }

            return returnResult;
        }

        /// <summary>
        /// The parameter is named userGroupIds, but the ids go to AttachAttendantGroups, so they
        /// are linked as attendant groups, a set separate from the event's user groups.
        /// </summary>
        public NCheckServiceReturnValue AttachAttendantGroupsToEvent(string eventId, IList<long> userGroupIds)
        {
            var returnResult = new NCheckServiceReturnValue();

            try
            {
                var pKeyEventId = Convert.ToInt64(eventId);
                if (_eventsRepository.AttachAttendantGroups(pKeyEventId, userGroupIds))
                    returnResult.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Failed to update/insert event entity data");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                returnResult.Code = ReturnCode.OperationFailed;
            }

            return returnResult;
        }
        /// <summary>
        /// Removes attendant-group links from an event, with the same result rules as the attach
        /// method.
        /// </summary>
        public NCheckServiceReturnValue DetachAttendantGroupsFromEvent(string eventId, IList<long> userGroupIds)
        {
            var returnResult = new NCheckServiceReturnValue();

            try
            {
                var pKeyEventId = Convert.ToInt64(eventId);
                if (_eventsRepository.DetachAttendantGroups(pKeyEventId, userGroupIds))
                    returnResult.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Failed to update/insert event entity data");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                returnResult.Code = ReturnCode.OperationFailed;
            }

            return returnResult;
        }

        /// <summary>
        /// Attendant groups come back as UserGroup entities, the same type as the event's user
        /// groups, but they are read from the attendant link set.
        /// </summary>
        public NCheckServiceReturnValue<IList<UserGroup>> GetAttachedAttendantGroupsToEvent(string eventId)
        {
            var returnResult = new NCheckServiceReturnValue<IList<UserGroup>>();

            try
            {
                var pKeyEventId = Convert.ToInt64(eventId);
                returnResult.ReturnValue = _eventsRepository.GetAttachedAttendantGroups(pKeyEventId);
                returnResult.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Failed to get attached userGroups entity data");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                returnResult.Code = ReturnCode.OperationFailed;
            }

            return returnResult;
        }

        /// <summary>
        /// Policies are identified by name strings rather than numeric keys, and the list goes to
        /// the repository unchanged.
        /// </summary>
        public NCheckServiceReturnValue AttachIdPoliciesToEvent(string eventId, IList<string> policyNames)
        {
            var returnResult = new NCheckServiceReturnValue();

            try
            {
                var pKeyEventId = Convert.ToInt64(eventId);
                if (_eventsRepository.AttachIdPolicies(pKeyEventId, policyNames))
                    returnResult.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Failed to update/insert event entity data");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                returnResult.Code = ReturnCode.OperationFailed;
            }

            return returnResult;
        }
        /// <summary>
        /// Removes the named policies from the event. A false repository result leaves Code at its
        /// initial value.
        /// </summary>
        public NCheckServiceReturnValue DetachIdPoliciesFromEvent(string eventId, IList<string> policyNames)
        {
            var returnResult = new NCheckServiceReturnValue();

            try
            {
                var pKeyEventId = Convert.ToInt64(eventId);
                if (_eventsRepository.DetachIdPolicies(pKeyEventId, policyNames))
                    returnResult.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Failed to update/insert event entity data");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                returnResult.Code = ReturnCode.OperationFailed;
            }

            return returnResult;
        }

        /// <summary>
        /// Returns the IdPolicy entities attached to the event, read by event key through
        /// GetIdPolicies.
        /// </summary>
        public NCheckServiceReturnValue<IList<IdPolicy>> GetAttachedIdPoliciesToEvent(string eventId)
        {
            var returnResult = new NCheckServiceReturnValue<IList<IdPolicy>>();

            try
            {
                var pKeyEventId = Convert.ToInt64(eventId);
                returnResult.ReturnValue = _eventsRepository.GetIdPolicies(pKeyEventId);
                returnResult.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Failed to get attached IdPolicies entity data");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                returnResult.Code = ReturnCode.OperationFailed;
            }

            return returnResult;
        }
    }
}

/*
 * Holds one event's data as a mutable object: scalar values for its id, text, timing, an integer
 * edit flag, audit dates and five generic string and five generic long slots, plus a customer
 * reference and eleven collections of related records. Every property reads or writes its own
 * private field and does nothing else. There is no validation and no link between fields, so any
 * value a caller stores is read back unchanged. The constructor's only job is to give each
 * collection an empty set, so callers can add related records right away without a null check.
 */
namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    using System;
    using System.Collections.Generic;
    
    /// <summary>
    /// Each accessor is a separate non-inlined call into its backing field. The class keeps no rule
    /// across fields, so ordering, range and consistency checks belong to whatever code fills or
    /// reads it.
    /// </summary>
    public class Event
    {
        /// <summary>
        /// Key value held as a 64-bit integer. It starts at zero until a caller assigns it, and
        /// nothing here checks that it is unique or positive.
        /// </summary>
        private long eventId;
        private string systemId;
        private string description;
        /// <summary>
        /// Non-nullable, so an event that was never given a start reads back DateTime.MinValue
        /// rather than null. Callers that need "unset" cannot tell it apart from a real value here.
        /// </summary>
        private System.DateTime start;
        /// <summary>
        /// Nullable, so an event can have no end at all. Nothing checks that a set end falls on or
        /// after start.
        /// </summary>
        private Nullable<System.DateTime> end;
        /// <summary>
        /// May be null. Zero and null are distinct states, and no code in this class turns one into
        /// the other.
        /// </summary>
        private Nullable<long> occurrence;
        /// <summary>
        /// Stored as a long rather than a bool, so any integer fits, not only 0 and 1. The default
        /// is zero until assigned.
        /// </summary>
        private long editable;
        /// <summary>
        /// Like start, this defaults to DateTime.MinValue if never set. It is not filled in
        /// automatically when the object is built.
        /// </summary>
        private System.DateTime createdDate;
        /// <summary>
        /// Null until a caller sets it. No setter in this class updates it when other fields
        /// change.
        /// </summary>
        private Nullable<System.DateTime> modifiedDate;
        /// <summary>
        /// First of five free-form text slots. Each may be null, and none is trimmed or
        /// length-checked.
        /// </summary>
        private string stringField1;
        private string stringField2;
        private string stringField3;
        private string stringField4;
        private string stringField5;
        /// <summary>
        /// First of five nullable long slots. Null, zero and negative values are all kept as given.
        /// </summary>
        private Nullable<long> longField1;
        private Nullable<long> longField2;
        private Nullable<long> longField3;
        private Nullable<long> longField4;
        private Nullable<long> longField5;
        /// <summary>
        /// Key value for the linked customer, held apart from the customer field below. Assigning
        /// one never updates the other, so a caller that changes only CustomerId can leave Customer
        /// pointing at a different object, or the reverse.
        /// </summary>
        private Nullable<long> customerId;
        /// <summary>
        /// Single reference to a customer. It is null until set, and the constructor does not
        /// create one.
        /// </summary>
        private Customer customer;
        /// <summary>
        /// Starts as an empty HashSet in the constructor. The setter can later swap in any
        /// ICollection or null.
        /// </summary>
        private ICollection<CustomerToEvent> customerToEvents;
        private ICollection<EventLog> eventLogs;
        private ICollection<EventToAttendantGroup> eventToAttendantGroups;
        /// <summary>
        /// The same element type appears in two separate collections, this one and
        /// eventToDependantEvents1. An item added to one is not added to the other.
        /// </summary>
        private ICollection<EventToDependantEvent> eventToDependantEvents;
        private ICollection<EventToDependantEvent> eventToDependantEvents1;
        private ICollection<EventToDevice> eventToDevices;
        private ICollection<EventToIdPolicy> eventToIdPolicies;
        private ICollection<EventToPeripheral> eventToPeripherals;
        private ICollection<EventToUserGroup> eventToUserGroups;
        private ICollection<ExternalExecutable> externalExecutables;
        private ICollection<TaskToEvent> taskToEvents;
    
        /// <summary>
        /// The attribute stops the JIT from inlining this constructor, so it always runs as its own
        /// call frame. The same attribute on every accessor below has the same effect.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Event()
        {
            // Every collection gets its own new HashSet, so two Event instances never share a set.
            // Adding an item through one instance cannot show up in another.
            this.CustomerToEvents = new HashSet<CustomerToEvent>();
            this.EventLogs = new HashSet<EventLog>();
            this.EventToAttendantGroups = new HashSet<EventToAttendantGroup>();
            // Both dependant-event collections start as separate empty sets. Their element type is
            // the same, so only the property a caller uses decides which set an item lands in.
            this.EventToDependantEvents = new HashSet<EventToDependantEvent>();
            this.EventToDependantEvents1 = new HashSet<EventToDependantEvent>();
            this.EventToDevices = new HashSet<EventToDevice>();
            this.EventToIdPolicies = new HashSet<EventToIdPolicy>();
            this.EventToPeripherals = new HashSet<EventToPeripheral>();
            this.EventToUserGroups = new HashSet<EventToUserGroup>();
            this.ExternalExecutables = new HashSet<ExternalExecutable>();
            this.TaskToEvents = new HashSet<TaskToEvent>();
        }
    
        /// <summary>
        /// Plain read and write of eventId with no check. Overwriting it after the object has been
        /// added to any collection leaves the old id behind in whatever used it for lookup.
        /// </summary>
        public long EventId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return eventId; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { eventId = value; }
        }
        public string SystemId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return systemId; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { systemId = value; }
        }
        public string Description
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return description; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { description = value; }
        }
        /// <summary>
        /// The getter returns the stored DateTime value itself. Its Kind, whether local, UTC or
        /// unspecified, is kept exactly as the caller set it.
        /// </summary>
        public System.DateTime Start
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return start; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { start = value; }
        }
        /// <summary>
        /// Null passes through both accessors unchanged. Readers must use HasValue or a null check
        /// before taking Value, or the read throws InvalidOperationException.
        /// </summary>
        public Nullable<System.DateTime> End
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return end; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { end = value; }
        }
        public Nullable<long> Occurrence
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return occurrence; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { occurrence = value; }
        }
        /// <summary>
        /// Any long is accepted, including negatives. Code that treats this as a flag must decide
        /// for itself how to read values other than 0 and 1.
        /// </summary>
        public long Editable
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return editable; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { editable = value; }
        }
        public System.DateTime CreatedDate
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return createdDate; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { createdDate = value; }
        }
        public Nullable<System.DateTime> ModifiedDate
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return modifiedDate; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { modifiedDate = value; }
        }
        public string StringField1
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return stringField1; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { stringField1 = value; }
        }
        public string StringField2
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return stringField2; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { stringField2 = value; }
        }
        public string StringField3
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return stringField3; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { stringField3 = value; }
        }
        public string StringField4
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return stringField4; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { stringField4 = value; }
        }
        public string StringField5
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return stringField5; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { stringField5 = value; }
        }
        public Nullable<long> LongField1
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return longField1; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { longField1 = value; }
        }
        public Nullable<long> LongField2
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return longField2; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { longField2 = value; }
        }
        public Nullable<long> LongField3
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return longField3; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { longField3 = value; }
        }
        public Nullable<long> LongField4
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return longField4; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { longField4 = value; }
        }
        public Nullable<long> LongField5
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return longField5; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { longField5 = value; }
        }
        /// <summary>
        /// Setting this to null leaves the customer reference untouched. Setting customer to null
        /// leaves this id untouched too.
        /// </summary>
        public Nullable<long> CustomerId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return customerId; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { customerId = value; }
        }
    
        /// <summary>
        /// Virtual, so a derived type can override the get and set, and calls made through an Event
        /// reference reach that override.
        /// </summary>
        public virtual Customer Customer
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return customer; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { customer = value; }
        }
        /// <summary>
        /// The setter replaces the whole set rather than merging into it. Assigning null makes a
        /// later CustomerToEvents.Add throw NullReferenceException. Assigning a List drops the
        /// HashSet rule against duplicates.
        /// </summary>
        public virtual ICollection<CustomerToEvent> CustomerToEvents
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return customerToEvents; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { customerToEvents = value; }
        }
        /// <summary>
        /// Reads return the live collection, not a copy. Adding to or removing from the result
        /// changes this event's set directly.
        /// </summary>
        public virtual ICollection<EventLog> EventLogs
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return eventLogs; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { eventLogs = value; }
        }
        public virtual ICollection<EventToAttendantGroup> EventToAttendantGroups
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return eventToAttendantGroups; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { eventToAttendantGroups = value; }
        }
        /// <summary>
        /// This HashSet spots duplicates with the element type's Equals and GetHashCode. If those
        /// are not overridden, two separate items with the same values both count as distinct and
        /// both stay in the set.
        /// </summary>
        public virtual ICollection<EventToDependantEvent> EventToDependantEvents
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return eventToDependantEvents; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { eventToDependantEvents = value; }
        }
        /// <summary>
        /// Virtual and replaceable like its twin above. It holds a separate set, and nothing here
        /// keeps the two in step.
        /// </summary>
        public virtual ICollection<EventToDependantEvent> EventToDependantEvents1
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return eventToDependantEvents1; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { eventToDependantEvents1 = value; }
        }
        public virtual ICollection<EventToDevice> EventToDevices
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return eventToDevices; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { eventToDevices = value; }
        }
        public virtual ICollection<EventToIdPolicy> EventToIdPolicies
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return eventToIdPolicies; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { eventToIdPolicies = value; }
        }
        public virtual ICollection<EventToPeripheral> EventToPeripherals
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return eventToPeripherals; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { eventToPeripherals = value; }
        }
        public virtual ICollection<EventToUserGroup> EventToUserGroups
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return eventToUserGroups; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { eventToUserGroups = value; }
        }
        /// <summary>
        /// Same pattern as the link collections. It starts empty, the live instance is returned,
        /// and the setter swaps the whole reference.
        /// </summary>
        public virtual ICollection<ExternalExecutable> ExternalExecutables
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return externalExecutables; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { externalExecutables = value; }
        }
        /// <summary>
        /// Last collection in the class. Like the others, it is empty after construction and null
        /// only if a caller assigns null.
        /// </summary>
        public virtual ICollection<TaskToEvent> TaskToEvents
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return taskToEvents; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { taskToEvents = value; }
        }
    }
}

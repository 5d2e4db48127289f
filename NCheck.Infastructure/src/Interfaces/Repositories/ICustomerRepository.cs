using System;
using System.Collections.Generic;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;

namespace NCheck.Infastructure.Interfaces.Repositories
{
    /// <summary>
    /// Customer repository for operations related to customers
    /// </summary>
    public interface ICustomerRepository
    {
        /// <summary>
        /// Get last customer id.
        /// </summary>
        /// <returns>The last customer id </returns>
        long GetLastCustomerId();

        /// <summary>
        /// Gets the first customer id.
        /// </summary>
        /// <returns>The first customer id</returns>
        long GetFirstCustomerId();

        /// <summary>
        /// Adds the customer.
        /// </summary>
        /// <param name="customer">The customer.</param>
        /// <param name="inertedId">The inerted id.</param>
        /// <returns>True/False</returns>
        bool AddCustomer(Customer customer, out long inertedId);

        /// <summary>
        /// Updates the customer.
        /// </summary>
        /// <param name="customer">The customer.</param>
        /// <returns>True/False</returns>
        bool UpdateCustomer(Customer customer);

        /// <summary>
        /// Removes the customer.
        /// </summary>
        /// <param name="customerId">The customer id.</param>
        /// <returns>True/False</returns>
        bool RemoveCustomer(long customerId);

        /// <summary>
        /// Gets the customer.
        /// </summary>
        /// <param name="customerId">The customer id.</param>
        /// <returns>Details of the customer</returns>
        Customer GetCustomer(long customerId);

        /// <summary>
        /// Gets the range by id.
        /// </summary>
        /// <param name="startIndex">The start id.</param>
        /// <param name="count">The count.</param>
        /// <returns>List of customers</returns>
        IList<Customer> GetRangeById(int startIndex, int count);

        /// <summary>
        /// Gets the customer count.
        /// </summary>
        /// <returns>The total number of customers</returns>
        int GetCustomerCount();

        /// <summary>
        /// Attaches the tasks.
        /// </summary>
        /// <param name="customerId">The customer id.</param>
        /// <param name="taskIds">The list of tasks.</param>
        /// <returns>True/False</returns>
        bool AttachTasks(long customerId, IList<long> taskIds);

        /// <summary>
        /// Detaches the tasks.
        /// </summary>
        /// <param name="customerId">The customer id.</param>
        /// <param name="taskIds">The list of task.</param>
        /// <returns>True/False</returns>
        bool DetachTasks(long customerId, IList<long> taskIds);

        /// <summary>
        /// Gets the attached tasks.
        /// </summary>
        /// <param name="customerId">The customer id.</param>
        /// <returns>List of attached tasks</returns>
        IList<TaskWithGroups> GetAttachedTasks(long customerId);

        /// <summary>
        /// Gets the attached events.
        /// </summary>
        /// <param name="customerId">The customer id.</param>
        /// <returns>The list of events</returns>
        IList<Event> GetAttachedEvents(long customerId);

        /// <summary>
        /// Gets the delete log.
        /// </summary>
        /// <param name="customerId">The customer id.</param>
        /// <param name="lastupdatedTime">The lastupdated time.</param>
        /// <param name="startIndex">The start index.</param>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        IList<DeleteLog> GetDeleteLog(long customerId, DateTime lastupdatedTime, int startIndex, int count);
    }
}

using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Runtime.CompilerServices;
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Util;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    /// <summary>
    ///     CustomerRepositorySqlServer
    /// </summary>
    public class CustomerRepositorySqlServer : ICustomerRepository
    {
        /// <summary>
        ///     The my connection string
        /// </summary>
        private static string myConnectionString = string.Empty;

        /// <summary>
        ///     Gets the context.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        private static NCheckDbContextSqlServer GetContext()
        {
            // A null or empty connection string falls back to the parameterless context
            // constructor, so the context chooses its own default connection.
            if (string.IsNullOrEmpty(myConnectionString))
            {
                return new NCheckDbContextSqlServer();
            }
            return new NCheckDbContextSqlServer(myConnectionString);
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="CustomerRepositorySqlServer" /> class.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        public CustomerRepositorySqlServer(string connectionString)
        {
            // The field is static, so each new instance replaces the connection string used by
            // every instance of this class, including ones already created.
            myConnectionString = connectionString;
            // Mapping is set up here because every method depends on AutoMapper's static Mapper
            // configuration.
            MapperHelper.MapInit();
        }

        /// <summary>
        ///     Gets the last customer identifier.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        public long GetLastCustomerId()
        {
            using (var context = GetContext())
            {
                // ToList loads every customer row into memory before Last runs, and with no
                // OrderBy the result follows whatever order the server returns. An empty table
                // makes Last throw InvalidOperationException.
                return context.CustomerSqlServers.ToList().Last().CustomerId;
            }
        }

        /// <summary>
        ///     Gets the first customer identifier.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        public long GetFirstCustomerId()
        {
            using (var context = GetContext())
            {
                // Loads the whole table and takes the first row in server order, with no sort by
                // CustomerId. An empty table makes First throw InvalidOperationException.
                return context.CustomerSqlServers.ToList().First().CustomerId;
            }
        }

        /// <summary>
        ///     Adds the customer.
        /// </summary>
        /// <param name="customer">The customer.</param>
        /// <param name="inertedId">The inerted identifier.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        public bool AddCustomer(Customer customer, out long inertedId)
        {
            using (var context = GetContext())
            {
                var val = Mapper.Map<CustomerSqlServer>(customer);
                context.CustomerSqlServers.Add(val);
                context.SaveChanges();
                // The identifier is read only after SaveChanges, because that is when the
                // store-generated key is copied back onto the entity.
                inertedId = val.CustomerId;
                return true;
            }
        }

        /// <summary>
        ///     Updates the customer.
        /// </summary>
        /// <param name="customer">The customer.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        public bool UpdateCustomer(Customer customer)
        {
            using (var context = GetContext())
            {
                var val = Mapper.Map<CustomerSqlServer>(customer);
                // The mapped entity is attached and marked Modified, so every column is written
                // from the mapped values, including ones the caller left at defaults. A key that
                // matches no row makes SaveChanges throw a concurrency exception.
                context.CustomerSqlServers.Attach(val);
                context.Entry(val).State = EntityState.Modified;
                context.SaveChanges();
                return true;
            }
        }

        /// <summary>
        ///     Removes the customer.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        public bool RemoveCustomer(long customerId)
        {
            var result = false;

            using (var context = GetContext())
            {
                // Find confirms the row exists before the entity is removed. The entity it loaded
                // is the one removed, so no mapping of the loaded entity is needed.
                if (context.CustomerSqlServers.Find(customerId) != null)
                {
                    // Find has already loaded an entity with this key into the context, so that
                    // same tracked instance is reused rather than attaching a second one.
                    var val = context.CustomerSqlServers.Find(customerId);
                    context.CustomerSqlServers.Attach(val);
                    context.CustomerSqlServers.Remove(val);
                    context.SaveChanges();
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        ///     Gets the customer.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        public Customer GetCustomer(long customerId)
        {
            using (var context = GetContext())
            {
                var val = context.CustomerSqlServers.AsNoTracking<CustomerSqlServer>()
                    .FirstOrDefault(cus => cus.CustomerId == customerId);

                if (val != null)
                {
                    // The row is read without tracking because it is only mapped and returned. A
                    // missing id gives null rather than an exception.
                    return Mapper.Map<Customer>(val);
                }
            }
            return null;
        }

        /// <summary>
        ///     Gets a range of customers ordered by identifier.
        /// </summary>
        /// <param name="startIndex">The start index.</param>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        public IList<Customer> GetRangeById(int startIndex, int count)
        {
            var list = new List<Customer>();

            using (var context = GetContext())
            {
                // A negative start is clamped to zero so Skip never receives a negative value.
                if (startIndex < 0)
                    startIndex = 0;
                // The count is checked first so a start past the end returns an empty list without
                // a paged query. Example: with 10 rows, startIndex 10 gives an empty list and
                // startIndex 8 with count 5 gives two rows.
                if (context.CustomerSqlServers.Count() > startIndex)
                {
                    list = Mapper.Map<List<CustomerSqlServer>, List<Customer>>(context.CustomerSqlServers
                        .OrderBy(cus => cus.CustomerId)
                        .Skip(startIndex).Take(count).ToList());
                }
            }
            return list;
        }

        /// <summary>
        ///     Gets the customer count.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        public int GetCustomerCount()
        {
            using (var _context = GetContext())
            {
                return _context.CustomerSqlServers.Count();
            }
        }

        /// <summary>
        ///     Attaches the tasks.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="taskIds">The task ids.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        public bool AttachTasks(long customerId, IList<long> taskIds)
        {
            using (var context = GetContext())
            {
                // Links are only queued here and are all written by the single SaveChanges after
                // the loop, so one failing link leaves none stored. A task id repeated in the list
                // is added twice.
                foreach (var taskId in taskIds)
                {
                    var val = new CustomerToTaskSqlServer
                    {
                        CustomerId = customerId,
                        TaskId = taskId
                    };
                    context.CustomerToTaskSqlServers.Add(val);
                }
                context.SaveChanges();
            }
            return true;
        }

        /// <summary>
        ///     Detaches the tasks.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="taskIds">The task ids.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        public bool DetachTasks(long customerId, IList<long> taskIds)
        {
            using (var context = GetContext())
            {
                foreach (var taskId in taskIds)
                {
                    // Single throws when no link exists for a task id, and also when duplicate
                    // links exist. Nothing is saved in that case, because SaveChanges runs only
                    // after the loop.
                    var val = context.CustomerToTaskSqlServers.Single(cout =>
                        cout.CustomerId == customerId && cout.TaskId == taskId);
                    context.CustomerToTaskSqlServers.Remove(val);
                }
                context.SaveChanges();
            }
            return true;
        }

        /// <summary>
        ///     Gets the attached tasks.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        public IList<TaskWithGroups> GetAttachedTasks(long customerId)
        {
            using (var context = GetContext())
            {
                var list = new List<TaskWithGroups>();
                // The task's user group links are included so the loop below can read them from
                // the no-tracking results without extra lookups. Results are ordered by TaskId.
                var val = context.CustomerToTaskSqlServers.Include(cus => cus.TaskSqlServer)
                    .Include(cus => cus.TaskSqlServer.TaskToUserGroupSqlServers)
                    .AsNoTracking()
                    .Where(cout => cout.CustomerId == customerId);

                foreach (var customerToTaskSqlServer in val.OrderBy(ct => ct.TaskId).ToList())
                {
                    var taskWithGroups = new TaskWithGroups(
                        Mapper.Map<Task>(customerToTaskSqlServer.TaskSqlServer));
                    foreach (var groupSqlServer in customerToTaskSqlServer.TaskSqlServer
                        .TaskToUserGroupSqlServers)
                    {
                        taskWithGroups.UserGroupIds.Add(groupSqlServer.UserGroupId);
                    }
                    list.Add(taskWithGroups);
                }
                return list;
            }
        }

        /// <summary>
        ///     Gets the attached events.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        public IList<Event> GetAttachedEvents(long customerId)
        {
            using (var context = GetContext())
            {
                var list = new List<Event>();
                var val = context.CustomerToEventSqlServers
                    .Include(cus => cus.EventSqlServer)
                    .Where(cout => cout.CustomerId == (long?)customerId);

                // The query is enumerated while the context is still open, and each linked event
                // is mapped one at a time.
                foreach (var eventSqlServer in val.Select(cus => cus.EventSqlServer))
                {
                    list.Add(Mapper.Map<Event>(eventSqlServer));
                }
                return list;
            }
        }

        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        public IList<DeleteLog> GetDeleteLog(long customerId, DateTime lastupdatedTime, int startIndex, int count)
        {
            using (var context = GetContext())
            {
                var list = new List<DeleteLog>();
                var val = context.DeleteLogSqlServers
                    .Where(q => q.CustomerId == customerId && q.DeletedDate > lastupdatedTime);
                if (startIndex != -1 && count != -1)
                {
                    // Paging is applied only when both startIndex and count differ from -1, and the
                    // rows are sorted by DeletedDate before Skip, as LINQ to Entities requires;
                    // passing -1 for either value returns every matching row unpaged.
                    val = val.OrderBy(q => q.DeletedDate).Skip(startIndex).Take(count);
                }

                foreach (var sqlServer in val)
                {
                    list.Add(Mapper.Map<DeleteLog>(sqlServer));
                }
                return list;
            }
        }
    }
}

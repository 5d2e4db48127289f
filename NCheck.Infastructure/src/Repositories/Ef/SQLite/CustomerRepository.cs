/*
 * Stores and reads customers and their task and event links through an Entity Framework context,
 * converting between persisted Customer entities and Core.Model types with AutoMapper. Every
 * method opens a fresh context from DB() and disposes it before returning, so no entity stays
 * tracked between calls. The connection string is a static field shared by all instances, and each
 * constructor call overwrites it, so the most recently built repository decides which database
 * every instance uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using System.Data.Entity;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Util;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public class CustomerRepository : ICustomerRepository
    {
        /// <summary>
        /// Empty until a constructor runs; while it is null or empty, DB() falls back to the
        /// context's parameterless constructor.
        /// </summary>
        static string connectionString = string.Empty;
        static NCheckDbContext DB()
        {
            if (string.IsNullOrEmpty(connectionString))
                return new NCheckDbContext();
            return new NCheckDbContext(connectionString);
        }

        /// <summary>
        /// Assigning the static field also changes the database used by instances built earlier;
        /// MapperHelper.MapInit runs on every construction, before any method maps.
        /// </summary>
        public CustomerRepository(string connectionString)
        {
            CustomerRepository.connectionString = connectionString;
            MapperHelper.MapInit();
        }

        /// <summary>
        /// Loads every customer into memory and takes the last one in the order the query returned
        /// them; Last throws InvalidOperationException when the table is empty.
        /// </summary>
        public long GetLastCustomerId()
        {
            using (var db = DB())
                return db.Customers.ToList().Last().CustomerId;
        }

        /// <summary>
        /// Same pattern as GetLastCustomerId with First, which also throws on an empty table.
        /// </summary>
        public long GetFirstCustomerId()
        {
            using (var db = DB())
                return db.Customers.ToList().First().CustomerId;
        }

        public bool AddCustomer(Core.Model.Customer customer, out  long inertedId)
        {
            using (var db = DB())
            {
                var cus = AutoMapper.Mapper.Map<Customer>(customer);
                db.Customers.Add(cus);
                db.SaveChanges();
                // The key is read after SaveChanges, when a store-generated id has been written
                // back onto the entity; the result is true unless saving throws.
                inertedId = cus.CustomerId;
                return true;
            }
        }

        public bool UpdateCustomer(Core.Model.Customer customer)
        {
            using (var db = DB())
            {
                var cust = AutoMapper.Mapper.Map<Customer>(customer);
                //in the edge framework is not the check the context for the attached object.. therefor
                // attach object by notifing the context to trak the customer object without marking as to update.
                db.Customers.Attach(cust);
                // Marking the entry Modified makes SaveChanges update every mapped column for this
                // key, so values left empty in the incoming object replace the stored ones.
                db.Entry(cust).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();
                return true;
            }
        }

        public bool RemoveCustomer(long customerId)
        {
            using (var db = DB())
            {
                // Find looks up by primary key; an unknown id returns false without saving.
                Customer customerToRemove = db.Customers.Find(customerId);
                if (customerToRemove != null)
                {
                    db.Customers.Remove(customerToRemove);
                    db.SaveChanges();
                    return true;
                }
                else
                    return false;
            }
        }

        public Core.Model.Customer GetCustomer(long customerId)
        {
            using (var db = DB())
            {
                // No tracking is needed because the entity is only mapped and returned; null when
                // no customer has the id.
                var result = db.Customers.AsNoTracking().Where(cus => cus.CustomerId == customerId).FirstOrDefault();
                if (result != null)
                    return AutoMapper.Mapper.Map<Core.Model.Customer>(result);
                else
                    return null;
            }
        }

        public IList<Core.Model.Customer> GetRangeById(int startIndex, int count)
        {
            List<Core.Model.Customer> customers = new List<Core.Model.Customer>();
            using (var db = DB())
            {
                // Example with 10 customers: startIndex 8 and count 5 returns the customers at
                // positions 8 and 9 in id order, while startIndex 10 fails the check below and
                // yields an empty list.
                if (startIndex < 0)
                    startIndex = 0;
                if (db.Customers.Count() > startIndex)
                    customers = AutoMapper.Mapper.Map<List<Customer>, List<Core.Model.Customer>>((db.Customers.OrderBy(tsk => tsk.CustomerId).Skip(startIndex).Take(count)).ToList());
            }
            return customers;
        }

        public int GetCustomerCount()
        {
            using (var db = DB())
                return db.Customers.Count();

        }

        /// <summary>
        /// Adds one link row per task id in a single SaveChanges, without looking up existing links
        /// first.
        /// </summary>
        public bool AttachTasks(long customerId, IList<long> taskIds)
        {
            using (var db = DB())
            {
                foreach (var taskId in taskIds)
                {
                    var customerToTask = new CustomerToTask()
                    {
                        CustomerId = customerId,
                        TaskId = taskId
                    };
                    db.CustomerToTasks.Add(customerToTask);
                }
                db.SaveChanges();
                return true;
            }
        }

        public bool DetachTasks(long customerId, IList<long> taskIds)
        {
            using (var db = DB())
            {
                foreach (var taskId in taskIds)
                {
                    // Single needs exactly one link for the pair; none or several throws, and
                    // since SaveChanges has not run yet, no link from this call is removed.
                    var customerToTask = db.CustomerToTasks.Where(ctt => ctt.CustomerId == customerId && ctt.TaskId == taskId).Single();
                    db.CustomerToTasks.Remove(customerToTask);

                }
                db.SaveChanges();
                return true;
            }
        }

        public IList<TaskWithGroups> GetAttachedTasks(long customerId)
        {
            using (var db = DB())
            {
                List<TaskWithGroups> taskWithGroups = new List<TaskWithGroups>();
                // Eager-loads each link's task, its group links and their groups so the loop below
                // reads them from the loaded graph; links come ordered by task id.
                foreach (var item in db.CustomerToTasks
                    .Include(tch => tch.Task)
                    .Include(tch => tch.Task.TaskToUserGroups)
                    .Include(tch => tch.Task.TaskToUserGroups.Select(tr => tr.UserGroup))
                    .AsNoTracking().Where(cus => cus.CustomerId == customerId).OrderBy(j => j.TaskId).ToList())
                {
                    // Each link yields one TaskWithGroups holding the mapped task plus the id of
                    // every user group linked to it.
                    var taskWithGroup = new TaskWithGroups(AutoMapper.Mapper.Map<Core.Model.Task>(item.Task));
                    foreach (var taskToUserGroup in item.Task.TaskToUserGroups)
                    {
                        taskWithGroup.UserGroupIds.Add(taskToUserGroup.UserGroupId);
                    }
                    taskWithGroups.Add(taskWithGroup);
                }
                return taskWithGroups;
            }
        }

        public IList<Core.Model.Event> GetAttachedEvents(long customerId)
        {
            using (var db = DB())
            {
                List<Core.Model.Event> customerEvents = new List<Core.Model.Event>();
                foreach (var eventItem in db.CustomerToEvents.Include(e => e.Event).Where(cte => cte.CustomerId == customerId).Select(ctev => ctev.Event))
                {
                    customerEvents.Add(AutoMapper.Mapper.Map<Core.Model.Event>(eventItem));
                }
                return customerEvents;
            }
        }


        public IList<Core.Model.DeleteLog> GetDeleteLog(long customerId, DateTime lastupdatedTime, int startIndex, int count)
        {
            using (var db = DB())
            {
                List<Core.Model.DeleteLog> DeletedLogs = new List<Core.Model.DeleteLog>();
                // Keeps only this customer's entries deleted strictly after lastupdatedTime.
                var query = db.DeleteLogs.Where(customer => customer.CustomerId ==customerId && customer.DeletedDate > lastupdatedTime);

                // Passing -1 for either value returns all matches unordered; otherwise entries are
                // sorted by DeletedDate before paging, e.g. startIndex 20 and count 10 yield the
                // 21st to 30th oldest matches.
                if(startIndex != -1 && count != -1)
                    query = query.OrderBy(log => log.DeletedDate).Skip(startIndex).Take(count);

                foreach(var item in query)
                   DeletedLogs.Add(AutoMapper.Mapper.Map<Core.Model.DeleteLog>(item));

                return DeletedLogs;
            }
        }
    }
}

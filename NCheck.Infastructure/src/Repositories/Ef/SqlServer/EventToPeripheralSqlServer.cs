/*
 * Links one event record to one peripheral record, holding both long ids as well as virtual
 * references to the linked objects.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class EventToPeripheralSqlServer
    {
        public long EventToPeripheralId { get; set; }
        public long EventId { get; set; }
        public long PeripheralId { get; set; }
    
        public virtual EventSqlServer EventSqlServer { get; set; }
        public virtual PeripheralSqlServer PeripheralSqlServer { get; set; }
    }
}

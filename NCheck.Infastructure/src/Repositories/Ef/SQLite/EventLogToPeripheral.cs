/*
 * Join record pairing one event log entry with one peripheral, through their ids and navigation
 * properties.
 */
namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
  public class EventLogToPeripheral
  {
    public long  EventLogToPeripheralId { get; set; }
    public long  EventLogId {  get; set; }
    public long PeripheralId { get; set; }
    /// <summary>
    /// Virtual so Entity Framework can override these with lazy-loading proxies.
    /// </summary>
    public virtual EventLog EventLog { get; set; }
    public virtual Peripheral Peripheral { get; set; }
  }
}

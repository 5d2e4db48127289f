/*
 * Lists two activation roles, with Client equal to zero and Server equal to one.
 */
namespace LicenseManager;

public enum ActivationMode
{
    Client,
    Server
}

/*
 * Lists three licensing choices, with SerialOrLicense equal to zero, Dongle to one and Temporary
 * to two.
 */
namespace LicenseManager;

public enum SelectedLicensingMethod
{
    SerialOrLicense,
    Dongle,
    Temporary
}

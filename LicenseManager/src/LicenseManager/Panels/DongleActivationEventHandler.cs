/*
 * Declares a delegate with no parameters and no return value, so its subscribers get no arguments.
 */
namespace LicenseManager.Panels;

public delegate void DongleActivationEventHandler();

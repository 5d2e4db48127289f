/*
 * Declares a delegate with no parameters and no return value, so its handlers receive no event
 * data.
 */
namespace LicenseManager.Panels;

public delegate void ButtonPressedEventHandler();

using System;
using System.Diagnostics;

/*
   This file contains attribute definitions, used by ReSharper static code analysis.
   Add it to your project if you want nicer warnings & hints:
       http://www.jetbrains.com/resharper/webhelp/Code__Analysis__Declaring_Known_Semantics.html
*/

namespace NCheck.Core.Annotations
{
  /// <summary>
  /// Indicates that a methods/properties/fields etc. can possibly be null. ReSharper will generate
  /// warnings to caution about possible null dereferencing
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.Delegate)]
  [Conditional("JETBRAINS_ANNOTATIONS")]
  public sealed class CanBeNullAttribute: Attribute { }

  /// <summary>
  /// Indicates that a methods/properties/fields etc. CANNOT be null. ReSharper will generate
  /// warnings to caution about possible null assigments
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.Delegate)]
  [Conditional("JETBRAINS_ANNOTATIONS")]
  public sealed class NotNullAttribute: Attribute { }

  /// <summary>
  /// Indicates that a collection type methods/properties/fields etc. cannot contain null values
  /// when used as a source collection. ReSharper will generate warnings to caution about
  /// possible null valued elements
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Delegate)]
  [Conditional("JETBRAINS_ANNOTATIONS")]
  public sealed class ItemNotNullAttribute : Attribute { }

  /// <summary>
  /// Indicates that a collection type methods/properties/fields etc. can contain null values
  /// when used as a source collection. ReSharper will generate warnings to caution about
  /// possible null valued elements
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Delegate)]
  [Conditional("JETBRAINS_ANNOTATIONS")]
  public sealed class ItemCanBeNullAttribute : Attribute { }

  
  /// <summary>
  /// Indicates that the marked method builds a string by a format pattern and arguments.
  /// The parameter named by <see cref="FormatParameterName"/> holds the format string.
  /// </summary>
  [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Delegate)]
  [Conditional("JETBRAINS_ANNOTATIONS")]
  public sealed class StringFormatMethodAttribute : Attribute 
  {
    /// <summary>
    /// Like every attribute in this file, this one carries Conditional("JETBRAINS_ANNOTATIONS").
    /// Its usages are left out of the compiled metadata unless that symbol is defined where the
    /// annotated code is compiled, so they cost nothing at run time and reflection normally cannot
    /// see them.
    /// </summary>
    private string _formatParameterName;

    /// <summary>
    /// Initializes new instance of StringFormatMethodAttribute
    /// </summary>
    public StringFormatMethodAttribute(string formatParameterName)
    {
      // The argument must spell the format parameter's name exactly as declared, because it is
      // matched by name. No check is made here, so a mismatch only weakens the analysis hints.
      FormatParameterName = formatParameterName;
    }

    /// <summary>
    /// Format string parameter name
    /// </summary>
    public string FormatParameterName
    {
      get { return _formatParameterName; }
      // The private setter fixes the name at construction, so the attribute cannot change after it
      // is applied.
      private set 
      { 
        _formatParameterName = value; 
      }
    }
  }
}

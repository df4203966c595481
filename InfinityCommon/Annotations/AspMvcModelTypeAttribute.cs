using System;
using System.CodeDom.Compiler;

namespace InfinityCommon.Annotations
{
  /// <summary>
  /// ASP.NET MVC attribute that allows Resharper to detect the correct model type path for a method that produces a model property.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  [GeneratedCode("None", "2.2.2.2")]
  public sealed class AspMvcModelTypeAttribute : Attribute { }
}

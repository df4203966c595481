using System;
using System.CodeDom.Compiler;

namespace InfinityCommon.Annotations
{
  /// <summary>
  /// ASP.NET MVC attribute that allows Resharper to detect the correct master page path for a method that produces a master property.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  [GeneratedCode("None", "2.2.2.2")]
  public sealed class AspMvcMasterAttribute : Attribute { }
}

using System;
using System.CodeDom.Compiler;

namespace InfinityCommon.Annotations
{
  /// <summary>
  /// ASP.NET MVC attribute that allows Resharper to detect the correct controller path string for a method that produces a controller property.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
  [GeneratedCode("None", "2.2.2.2")]
  public sealed class AspMvcControllerAttribute : Attribute {
    /// <summary>
    /// Creates a new ASP.NET MVC controller attribute.
    /// </summary>
    public AspMvcControllerAttribute() { }
    
    /// <summary>
    /// Creates a new ASP.NET MVC controller attribute using an anonymous property.
    /// </summary>
    /// <param name="anonymousProperty"></param>
    public AspMvcControllerAttribute(string anonymousProperty)
    {
      AnonymousProperty = anonymousProperty;
    }

    private string anonymousPropertyValue;

    /// <summary>
    /// The name of the anonymous property.
    /// </summary>
    [UsedImplicitly]
    public string AnonymousProperty { get { return anonymousPropertyValue; }
                                              private set { anonymousPropertyValue = value; }
     }
  }
}

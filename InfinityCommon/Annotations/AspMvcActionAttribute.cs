using System;
using System.CodeDom.Compiler;

namespace InfinityCommon.Annotations
{
  /// <summary>
  /// ASP.NET MVC attribute that allows Resharper to detect the correct action resource for an action.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
  [GeneratedCode("None", "2.2.2.2")]
  public sealed class AspMvcActionAttribute : Attribute
  {
    /// <summary>
    /// Creates a new ASP.NET MVC action attribute.
    /// </summary>
    public AspMvcActionAttribute() { }

    /// <summary>
    /// Creates a new ASP.NET MVC action attribute using an anonymous property.
    /// </summary>
    /// <param name="anonymousProperty"></param>
    public AspMvcActionAttribute(string anonymousProperty)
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

using System;
using System.CodeDom.Compiler;

namespace InfinityCommon.Annotations
{
  /// <summary>
  /// ASP.NET MVC attribute that allows Resharper to detect the correct area path string for a method that produces an area property.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  [GeneratedCode("None", "2.2.2.2")]
  public sealed class AspMvcAreaAttribute : PathReferenceAttribute 
  {
    /// <summary>
    /// Creates a new ASP.NET MVC area attribute.
    /// </summary>
    [UsedImplicitly]
    public AspMvcAreaAttribute() { }
    
    /// <summary>
    /// Creates a new ASP.NET MVC area attribute using an anonymous property.
    /// </summary>
    /// <param name="anonymousProperty"></param>
    public AspMvcAreaAttribute(string anonymousProperty)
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

using System;
using System.CodeDom.Compiler;

namespace InfinityCommon.Annotations {
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
	[GeneratedCode("None", "2.2.2.2")]
	public sealed class AspMvcSupressViewErrorAttribute : Attribute {}

	[AttributeUsage(AttributeTargets.Parameter)]
	[GeneratedCode("None", "2.2.2.2")]
	public sealed class AspMvcDisplayTemplateAttribute : Attribute {}

	[AttributeUsage(AttributeTargets.Parameter)]
	[GeneratedCode("None", "2.2.2.2")]
	public sealed class AspMvcEditorTemplateAttribute : Attribute {}

	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
	[GeneratedCode("None", "2.2.2.2")]
	public sealed class AspMvcViewAttribute : PathReferenceAttribute {}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
	[GeneratedCode("None", "2.2.2.2")]
	public sealed class AspMvcActionSelectorAttribute : Attribute {}

	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter, Inherited = true)]
	[GeneratedCode("None", "2.2.2.2")]
	public sealed class RazorSectionAttribute : Attribute {}
}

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

	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Delegate | AttributeTargets.Field)]
	[GeneratedCode("None", "2.2.2.2")]
	public sealed class CanBeNullAttribute : Attribute {}

	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Delegate | AttributeTargets.Field)]
	[GeneratedCode("None", "2.2.2.2")]
	public sealed class NotNullAttribute : Attribute {}

	[AttributeUsage(AttributeTargets.All)]
	[GeneratedCode("None", "2.2.2.2")]
	public sealed class UsedImplicitlyAttribute : Attribute {}

	[AttributeUsage(AttributeTargets.Parameter)]
	[GeneratedCode("None", "2.2.2.2")]
	public class PathReferenceAttribute : Attribute {}

	[AttributeUsage(AttributeTargets.Method)]
	[GeneratedCode("None", "2.2.2.2")]
	public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute {}
}

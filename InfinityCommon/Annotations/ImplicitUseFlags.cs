#pragma warning disable 1591

using System;
using System.CodeDom.Compiler;

namespace InfinityCommon.Annotations {
    [GeneratedCodeAttribute("None", "2.2.2.2")]
    [Flags]
    public enum ImplicitUseKindFlags
    {
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        Access = 1,
        Assign = 2,
        InstantiatedWithFixedConstructorSignature = 4,
        InstantiatedNoFixedConstructorSignature = 8
    }

    [Flags]
    [GeneratedCodeAttribute("None", "2.2.2.2")]
    public enum ImplicitUseTargetFlags
    {
        Default = Itself,
        Itself = 1,
        Members = 2,
        WithMembers = Itself | Members
    }
}
#pragma warning restore 1591

/*
 * Implements ICondition for a Stimulus using a requirement, a validator for presentation entities,
 * and two entity providers, one for a subject and one for a context. It also implements
 * IUse<RequirementValidator<Pres>>, whose Bind and Unbind receive the validator, and
 * IDependentSubsystem, whose AddSubsystemDependents takes a ServiceContext.
 */
using Carbon.Audio.Unity.StimulusResponse;
using Carbon.Core.Services;
using Carbon.Simulation;
using System.Runtime.CompilerServices;

namespace Carbon.Presentation.Speech
{
	public class PresRequirementCondition : ICondition, IDependentSubsystem, IUse<RequirementValidator<Pres>>
	{
		private RequirementValidator<Pres> mValidator;

		private readonly RequirementBase mRequirement;

		private readonly IPresEntityProvider mSubjectEntityProvider;

		private readonly IPresEntityProvider mContextEntityProvider;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsTrueFor(Stimulus stimulus)
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void IUse<RequirementValidator<Pres>>.Bind(RequirementValidator<Pres> service)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void IUse<RequirementValidator<Pres>>.Unbind(RequirementValidator<Pres> service)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void IDependentSubsystem.AddSubsystemDependents(ServiceContext context)
		{
		}
	}
}

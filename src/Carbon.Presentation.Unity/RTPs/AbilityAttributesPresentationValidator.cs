/*
 * Defines a validator for AbilityAttributes on top of AttributeValidatorBase, holding two message
 * strings that each end in a space; the class itself declares no checks.
 */
using Carbon.Attributes;
using Carbon.Simulation.Data;

namespace Carbon.Presentation.Unity
{
    public class AbilityAttributesPresentationValidator : AttributeValidatorBase<AbilityAttributes>
    {
        const string kAbilityViewAttributesReferenceIncorrectType =
            "AbilityViewAttributes reference object type must be of type AbilityViewAttributes. ";

        const string kAbilityViewAttributesNoRouteLine =
            "AbilityViewAttributes needs a Route Line for a manually targeted input type. ";
    }
}

using Carbon.Attributes;
using Carbon.Audio.Unity.StimulusResponse;
using Carbon.Core.Collections;

namespace Carbon.Presentation.Speech
{
    public static class ConditionHelpers
    {
        /// <summary>
        /// Appends without clearing the target list. Entries whose referenced object is not an
        /// IFactory&lt;ICondition&gt;, including null, are skipped silently.
        /// </summary>
        public static void CreateFromAttributes(
            Collection<Reference<ConditionAttributesBase>> attributes,
            Collection<ICondition> conditions)
        {
            // Convert the attributes to actual conditions and store them.
            foreach (var conditionAttr in attributes)
            {
                var factory = conditionAttr.ReferenceObject as IFactory<ICondition>;
                if (factory == null)
                {
                    continue;
                }

                conditions.Add(factory.Create());
            }
        }

        // Loops through the conditions and returns the result
        // based on whether the conditions were true or false
        public static int EvaluateConditions(Collection<ICondition> conditions, Stimulus stimulus)
        {
            // Starting at 1 means an empty list gives 1, which still ranks above a failing
            // response at 0. Evaluation stops at the first false condition.
            int priority = 1;

            foreach (var condition in conditions)
            {
                if (condition.IsTrueFor(stimulus))
                {
                    priority++;
                    continue;
                }
                else
                {
                    // if any single condition is false, the whole
                    // group fails. Bail out.
                    return 0;
                }
            }

            return priority;
        }
    }
}

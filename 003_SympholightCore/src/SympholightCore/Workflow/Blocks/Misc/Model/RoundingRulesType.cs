/*
 * Exposes RoundingRules as an enum content-object property type under a custom identifier.
 */
using System;

using Torverex.Content.Model;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    public static class RoundingRulesType
    {
        public static readonly ContentObjectPropertyType Type = new EnumPropertyType<RoundingRules>("CustomProperties:RoundingRulesType");
    }
}

/*
 * Maps the model's bypass-mode column to whether programmers should be updated: bypass true means
 * no update.
 */
using IDEA.CommonModels.Interfaces;

namespace Idea.Conveyor.Core.Helpers
{
    public static class FlashBypassHelper
    {
        public static string ColumnName = "Enter Bypass Mode?";

        public static bool ShouldUpdateProgrammers(ITEModelDataProvider modelProvider)
        {
            return !modelProvider.ReadModelParameters<bool>(ColumnName);
        }
    }
}

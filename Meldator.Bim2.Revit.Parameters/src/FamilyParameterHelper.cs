/*
 * Adds parameters to the family that a Revit FamilyManager edits. Shared definitions are placed in
 * the parameter group whose English display name matches a given string, and visibility switches
 * are added as Yes/No parameters.
 */
using Autodesk.Revit.DB;
using Meldator.Bim2.Revit.Parameters.Helpers;

namespace Meldator.Bim2.Revit.Parameters
{
    public class FamilyParameterHelper
    {
        /// <summary>
        /// Every parameter created by this helper goes into this manager's family.
        /// </summary>
        private FamilyManager FamilyManager { get; set; }
        public FamilyParameterHelper(FamilyManager familyManager)
        {
            FamilyManager = familyManager;
        }

        public FamilyParameter CreateFamilyParameter(ExternalDefinition externalDefinition, string parameterGroupName, bool isInstance)
        {
            // Fallback group, kept when no English group name equals parameterGroupName, including
            // when the name is null or empty.
            var groupTypeId = GroupTypeId.IdentityData;
            var helper = new BuiltinParameterHelper();
            var groupNames = helper.GetEnglishGroupNames();

            // The first entry whose name matches exactly (case-sensitive) sets the group, and the
            // loop stops there.
            foreach (var group in groupNames)
            {
                if (group.Value == parameterGroupName)
                {
                    groupTypeId = group.Key;
                    break;
                }
            }

            return FamilyManager.AddParameter(externalDefinition, groupTypeId, isInstance);
        }

        public FamilyParameter CreateVisibilityParameter(string name, bool isInstance)
        {
            // Always adds a Yes/No parameter in the Visibility group, identified only by its name
            // rather than by a shared definition.
            return FamilyManager.AddParameter(name, GroupTypeId.Visibility, SpecTypeId.Boolean.YesNo, isInstance);
        }
        
    }
}

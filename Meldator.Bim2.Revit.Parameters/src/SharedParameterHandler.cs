/*
 * Writes attribute values into a Revit family. It reads every definition from a shared parameter
 * file, then adds or finds the matching family parameters and sets them from attributes keyed by
 * RevitAttribute. CreateAndSet makes three passes: attributes named by shared parameter,
 * attributes named by the English name of a built-in parameter, and one fixed-name parameter that
 * receives the view configuration as JSON. Setting failures are mostly swallowed, so a bad value
 * or parameter skips only that write.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Meldator.Bim2.Common.Api.AttributeApi.Data;
using Meldator.Bim2.Revit.Data;
using Meldator.Bim2.Revit.Parameters.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Meldator.Bim2.Revit.Parameters
{
    public class SharedParameterHandler
    {
        private Application App { get; set; }
        private FamilyParameterHelper FamilyParameterHelper { get; set; }
        /// <summary>
        /// Path that GetDefinitionsFromFile points the application at before opening the shared
        /// parameter file.
        /// </summary>
        private string SharedParameterFilePath { get; set; }

        public SharedParameterHandler(Application app, string filePath)
        {
            App = app;
            SharedParameterFilePath = filePath;
        }

        /// <summary>
        /// Collects the definitions of every group in the file into one flat list. When restore is
        /// false, the application keeps this handler's file as its shared parameter file after the
        /// call.
        /// </summary>
        public List<ExternalDefinition> GetDefinitionsFromFile(bool restore = true)
        {
            var oldSharedParameterFile = App.SharedParametersFilename;

            var definitions = new List<ExternalDefinition>();
            
            try
            {
                // The application can open only its current shared parameter file, so the path is
                // switched before OpenSharedParameterFile.
                App.SharedParametersFilename = SharedParameterFilePath;
                // If the file cannot be opened, defFile is null and the next line throws; the previous
                // file is still put back when restore is true.
                var defFile = App.OpenSharedParameterFile();

                var defGroups = defFile.Groups;

                foreach (var group in defGroups)
                {
                    foreach (ExternalDefinition def in group.Definitions)
                    {
                        definitions.Add(def);
                    }
                }
            }
            finally
            {
                if (restore)
                {
                    App.SharedParametersFilename = oldSharedParameterFile;
                }
            }
            return definitions;
        }

        /// <summary>
        /// Sets values only on the family's current type, through familyManager. Entries whose key
        /// is not a RevitAttribute are ignored. Always returns true, even when every write fails.
        /// </summary>
        public bool CreateAndSet(FamilyManager familyManager, Family family, IDictionary<object, object> attributes)
        {


            IDictionary<RevitAttribute, object> convertedAttributes = attributes
                .Where(kvp => kvp.Key is RevitAttribute)
                .ToDictionary(kvp => (RevitAttribute)kvp.Key, kvp => kvp.Value);

            // Called with restore false, so the application is left pointing at this handler's
            // shared parameter file for the rest of this method.
            List<ExternalDefinition> defs = GetDefinitionsFromFile(false).ToList();

            // Pairs each definition with the first attribute whose SharedParameter equals the
            // definition's name; definitions with no such attribute are dropped.
            Dictionary<ExternalDefinition, KeyValuePair<RevitAttribute, object>> sharedParameterDic = defs
                .Where(definition => convertedAttributes.Any(attr => attr.Key.SharedParameter == definition.Name))
                .ToDictionary(
                    definition => definition,
                    definition => convertedAttributes.First(attr => attr.Key.SharedParameter == definition.Name)
                );

            // An attribute can appear both here and in the shared-parameter pass if it sets both
            // SharedParameter and BuiltInParameter.
            var builtInAttributes = convertedAttributes.Where(x => x.Key.BuiltInParameter != null);

            foreach (var parameter in sharedParameterDic)
            {
                // Fetched on each pass so that a parameter created in an earlier iteration is
                // seen.
                var familyParameterList = familyManager.GetParameters();

                FamilyParameter familyParameter = familyManager.get_Parameter(parameter.Key);

                try
                {

                    // Parameters are matched by name, so an existing family parameter with the
                    // same name is reused rather than added again.
                    if (!familyParameterList.Select(x => x.Definition.Name).ToList().Contains(parameter.Key.Name))
                    {
                        
                        familyParameter = new ParameterHelper().CreateFamilyParameter(familyManager, parameter.Key, parameter.Value);
                        
                    }
                    else
                    {
                        familyParameter = familyParameterList.FirstOrDefault(x => x.Definition.Name == parameter.Key.Name);
                    }

                    // Any exception from creating or setting is caught below, and the loop moves
                    // on to the next definition.
                    SetParameter(familyManager, familyParameter, convertedAttributes, parameter.Value.Key.IsInstance);
                }
                catch
                {
                }
                
            }


            //now the builtin shared parameters
            foreach (var parameter in builtInAttributes)
            {

                var helper = new BuiltinParameterHelper();
                var englishNames = helper.GetEnglishNames();
                // Reverse map from English name to built-in parameters, because one name can
                // belong to several BuiltInParameter values and each is tried.
                Dictionary<string, List<BuiltInParameter>> builtInParametersByName = new Dictionary<string, List<BuiltInParameter>>();

                foreach (var model in englishNames)
                {
                    
                    if (!builtInParametersByName.ContainsKey(model.Value))
                    {
                        builtInParametersByName.Add(model.Value, new List<BuiltInParameter>());
                    }
                    builtInParametersByName[model.Value].Add(model.Key);
                    
                }

                bool found = false;

                // BuiltInParameter holds an English name such as a label string, not an enum
                // value.
                if (builtInParametersByName.ContainsKey(parameter.Key.BuiltInParameter))
                {
                    foreach (var builtInParameter in builtInParametersByName[parameter.Key.BuiltInParameter])
                    {
                        //this returns the family parameter
                        FamilyParameter builtInFamilyParameter = familyManager.get_Parameter(builtInParameter);
                        
          
                        //this one sets the parameter for the family
                        if (family != null)
                        {
                            // When a family element is given, its own parameter is written
                            // directly, besides the family-type parameter below.
                            var innerParam = family.get_Parameter(builtInParameter);
                            if (innerParam != null)
                            {
                                SetBuiltinFamParameter(innerParam, parameter.Key.BuiltInParameter, convertedAttributes);
                                

                            }
                        }

                        // use the family parameter for setting
                        if (SetBuiltinParameter(familyManager, builtInFamilyParameter, parameter.Key.BuiltInParameter, convertedAttributes))
                        {
                            // SetBuiltinParameter returns false only on an exception, so found is
                            // set even when the family has no such parameter or it is read-only.
                            found = true;
                        }
                    }

                }

                if (!found)
                {
                    // Fallback: the English name itself is used to look up a family parameter by
                    // name.
                    var familyParameter = familyManager.get_Parameter(parameter.Key.BuiltInParameter);
                
                    if(SetBuiltinParameter(familyManager, familyParameter, parameter.Key.BuiltInParameter, convertedAttributes))
                    {
                        found = true;
                    }
                }

            }

            FamilyParameter customDataParameter = null;
            ExternalDefinition customDataDefinition = null;

            try
            {
                // If the file has no definition with this name, get_Parameter receives null; any
                // resulting exception is caught and the JSON step is skipped.
                customDataDefinition = defs.FirstOrDefault(x => x.Name == "Custom Data MELDATOR");

                customDataParameter = familyManager.get_Parameter(customDataDefinition);
                
                if (customDataParameter == null)
                {
                    // Created as an instance parameter when the family does not have it yet.
                    customDataParameter = new ParameterHelper().CreateFamilyParameter(familyManager, customDataDefinition, true);
                }
                
            }
            catch (Exception)
            {
            }

            if (customDataParameter != null)
            {
                // Stores the whole view configuration as one JSON string in the family parameter.
                string jsonString = JsonConvert.SerializeObject(StaticData.ViewConfiguration);
                familyManager.Set(customDataParameter, jsonString);
            }
            
            return true;
        }


        /// <summary>
        /// Looks up the attribute whose SharedParameter equals the parameter's name and writes its
        /// value according to the storage type. Read-only or null parameters, a missing attribute
        /// (First throws) and any Revit error are all ignored, and the method still returns true.
        /// </summary>
        public bool SetParameter(FamilyManager familyManager, FamilyParameter familyParameter, IDictionary<RevitAttribute, object> attributes, bool IsInstance)
        {

            try
            {
                if (familyParameter != null && !familyParameter.IsReadOnly)
                {
                    var value = attributes.First(x => x.Key.SharedParameter == familyParameter.Definition.Name).Value;
                    switch (familyParameter.StorageType)
                    {
                        case StorageType.None:
                            break;
                        case StorageType.Integer:
                            int parameterInt = 0;
                            // Values that are neither int nor bool are written as 0.
                            if (value is int)
                                parameterInt = (int)value;

                            if (value is bool)
                                parameterInt = (bool)value ? 1 : 0;
                            familyManager.Set(familyParameter, parameterInt);

                            if (IsInstance)
                            {
                                try
                                {
                                    // For instance parameters the same value is also set as a
                                    // formula; the invariant culture makes sure a decimal point is
                                    // used. A rejected formula is ignored.
                                    familyManager.SetFormula(familyParameter, parameterInt.ToString(CultureInfo.InvariantCulture));

                                }
                                catch { }
                            }

                            break;
                        case StorageType.Double:
                            double parameterDouble = 0;
                            // Divides by 304.8, the millimetres in a foot: 1524 becomes 5.0.
                            // Values that are not double, including an int, are written as 0.
                            if (value is double dValue)
                                parameterDouble = dValue / 304.8;

                            familyManager.Set(familyParameter, parameterDouble);

                            if (IsInstance)
                            {
                                try
                                {
                                    familyManager.SetFormula(familyParameter, parameterDouble.ToString(CultureInfo.InvariantCulture));

                                }
                                catch { }
                            }
                            break;
                        case StorageType.String:

                            
                            var str = "";
                            // Non-string values are written as an empty string, and no formula is
                            // set in that case.
                            if (value is string sValue)
                                str = sValue;
                            
                            familyManager.Set(familyParameter, str);

                            if (IsInstance)
                            {
                                if (str != "")
                                {
                                    try
                                    {
                                        // The text is set as a formula wrapped in square brackets,
                                        // for example "Wall" becomes "[Wall]".
                                        familyManager.SetFormula(familyParameter, "[" + str + "]");
                                    }
                                    catch { }
                                }
                            }


                            break;
                        case StorageType.ElementId:
                            break;
                        default:
                            break;
                    }
                }
            }
            catch
            {
            }



            // Reached both after a successful write and after a swallowed exception.
            return true;
        }

        /// <summary>
        /// Writes the value of the attribute whose BuiltInParameter equals englishname, with no
        /// formulas. When no attribute matches, the value is null and the parameter gets 0 or an
        /// empty string. Returns false only when an exception is thrown; a null or read-only
        /// parameter returns true without writing.
        /// </summary>
        public bool SetBuiltinParameter(FamilyManager familyManager, FamilyParameter familyParameter, string englishname, IDictionary<RevitAttribute, object> attributes)
        {
            try
            {
                if (familyParameter != null && !familyParameter.IsReadOnly)
                {
                    var value = attributes.FirstOrDefault(x => x.Key.BuiltInParameter == englishname).Value;
                    switch (familyParameter.StorageType)
                    {
                        case StorageType.None:
                            break;
                        case StorageType.Integer:
                            int parameterInt = 0;
                            // Unlike SetParameter, a bool value is not converted and results in 0.
                            if (value is int)
                                parameterInt = (int)value;

                            familyManager.Set(familyParameter, parameterInt);



                            break;
                        case StorageType.Double:
                            double parameterDouble = 0;
                            if (value is double dValue)
                                parameterDouble = dValue / 304.8;

                            familyManager.Set(familyParameter, parameterDouble);



                            break;
                        case StorageType.String:
                            var str = "";
                            if (value is string sValue)
                                str = sValue;

                            familyManager.Set(familyParameter, str);

                            break;
                        case StorageType.ElementId:
                            break;
                        default:
                            break;
                    }
                }
            }
            catch
            {
                return false;
            }



            return true;
        }

        /// <summary>
        /// Same conversions as SetBuiltinParameter, but writes straight to an element's Parameter
        /// instead of through a FamilyManager, so it changes the family element itself rather than
        /// the current family type.
        /// </summary>
        public bool SetBuiltinFamParameter(Autodesk.Revit.DB.Parameter familyParameter, string englishname, IDictionary<RevitAttribute, object> attributes)
        {
            try
            {
                if (familyParameter != null && !familyParameter.IsReadOnly)
                {
                    var value = attributes.FirstOrDefault(x => x.Key.BuiltInParameter == englishname).Value;
                    switch (familyParameter.StorageType)
                    {
                        case StorageType.None:
                            break;
                        case StorageType.Integer:
                            int parameterInt = 0;
                            if (value is int)
                                parameterInt = (int)value;

                            familyParameter.Set(parameterInt);



                            break;
                        case StorageType.Double:
                            double parameterDouble = 0;
                            // Same millimetre-to-foot division: 3048 becomes 10.0.
                            if (value is double dValue)
                                parameterDouble = dValue / 304.8;

                            familyParameter.Set(parameterDouble);



                            break;
                        case StorageType.String:
                            var str = "";
                            if (value is string sValue)
                                str = sValue;

                            familyParameter.Set(str);

                            break;
                        case StorageType.ElementId:
                            break;
                        default:
                            break;
                    }
                }
            }
            catch
            {
                // Any exception from Set makes the method report false.
                return false;
            }

            return true;
        }
    }
}

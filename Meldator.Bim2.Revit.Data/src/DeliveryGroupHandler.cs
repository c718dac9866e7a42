/*
 * Keeps the delivery groups for one id in a JSON file and mirrors them in memory. The string
 * constructor builds the file path from the registry folder, then either writes a new file or
 * loads the existing one. Add merges a group by name, writes the whole handler out and reads it
 * back. Reading back rebuilds usedIds from every group's items and puts a NONE group first if none
 * exists. Lookups by element id or group name use the in-memory list only.
 */
using Meldator.Bim2.Revit.Data;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System;

namespace Meldator.Bim2.Revit.Data
{
    public class DeliveryGroupHandler
    {

        public static DeliveryGroupHandler Instance;
        private string filepath { get; set; }
        private string filename { get; set; }
        /// <summary>
        /// Rebuilt on each load as the union of all groups' item ids.
        /// </summary>
        public HashSet<int> usedIds { get; set; } = new HashSet<int>();
        public List<DeliveryGroup> DeliveryGroups { get; set; } = new List<DeliveryGroup>();
        public int NumberOfTimes = 0;
        /// <summary>
        /// JsonConvert uses this constructor when loading, so deserializing touches no file or
        /// registry.
        /// </summary>
        public DeliveryGroupHandler()
        {


        }

        /// <summary>
        /// NONE goes in at index 0 only when no group has that name, so it is never duplicated.
        /// </summary>
        private void CheckDeliveryGroupAll()
        {
            if (DeliveryGroups.Count(x => x.Name == "NONE") == 0)
            {
                var n = new DeliveryGroup()
                {
                    Items = new List<int> { },
                    Name = "NONE",
                    UniqueId = "999"
                };
                DeliveryGroups.Insert(0, n);
            }
        }

        /// <summary>
        /// Returns the name of the last group in list order whose items contain id, or an empty
        /// string. For example, id 7 in both A and B gives B.
        /// </summary>
        public string GetDeliveryGroupName(int id)
        {
            string name = "";
            foreach (var d in DeliveryGroups)
            {
               
                if(d.Items.Count(x=>x==id)>0)
                {
                    name = d.Name;
                }
            }
            return name;
        }

        static public DeliveryGroup CurrentSelection = new DeliveryGroup();

        public static string CurrentDeliveryName;

        public event EventHandler<EventArgs> UpdateDeliveryGroupsInUI;
        /// <summary>
        /// This constructor creates or reads the JSON file in the folder Meldator\DeliveryData below the path
        /// stored in the registry value DeliveryGroupPath, with the name format DeliveryData_unique_id.json
        /// If the UniqueId passed is 1234 the file name will be
        /// DeliveryData_1234.json
        /// </summary>
        /// <param name="UniqueId"></param>
        public DeliveryGroupHandler(string UniqueId)
        {
            try
            {
                filename = UniqueId;
                NumberOfTimes++;

                // If the registry value is empty, Path.Combine gives the relative path
                // Meldator\DeliveryData, resolved against the current directory.
                var docsPath = Path.Combine(new DeliveryGroupPath().Get(), "Meldator", "DeliveryData");

                if (!Directory.Exists(docsPath))
                    Directory.CreateDirectory(docsPath);

                filepath = Path.Combine(docsPath, $"DeliveryData_{UniqueId}.json");

                if (!Directory.Exists(docsPath))
                {
                    Directory.CreateDirectory(docsPath);
                }

                // A new file holds only the current empty state; the NONE group is added later,
                // when data is read back.
                if (!File.Exists(filepath))
                {
                    this.WriteDeliveryData();
                }
                else
                {
                    GetDeliveryData();
                }

            }
            catch (Exception e)
            {
                
            }

            // Runs whatever happened in the try block, so the last constructed handler becomes
            // Instance.
            DeliveryGroupHandler.Instance = this;
        }

        /// <summary>
        /// Add a new delivery group, or update the items of the existing one with the same name
        /// </summary>
        /// <param name="deliveryGroup"></param>
        public void Add(DeliveryGroup deliveryGroup)
        {
            if(this.DeliveryGroups.Count(x=>x.Name == deliveryGroup.Name) < 1)
            {
                // The new id is the group count before adding plus one: with NONE and one other
                // group present, the new group gets "3".
                deliveryGroup.UniqueId = (this.DeliveryGroups.Count() + 1).ToString();
                this.DeliveryGroups.Add(deliveryGroup);

                // Shares this list with the static Instance, so lookups through Instance see the
                // new group.
                Instance.DeliveryGroups = this.DeliveryGroups;

            }
            else
            {
                var d = this.DeliveryGroups.First(x => x.Name == deliveryGroup.Name);
                
                if(d != null)
                {
                    // The existing group keeps its object and id but takes the incoming group's
                    // item list reference.
                    d.Items = deliveryGroup.Items;
                }
            }
            // Keeps the first group of each name. The save and reload that follow refresh usedIds
            // and restore the NONE group.
            this.DeliveryGroups = DeliveryGroups.DistinctBy(x=>x.Name).ToList<DeliveryGroup>();
            this.WriteDeliveryData();
            this.GetDeliveryData();
        }

        public void OnUpdateDeliveryGroupsInUI(object sender, EventArgs e)
        {
            if (UpdateDeliveryGroupsInUI != null)
            {
                UpdateDeliveryGroupsInUI(sender, e);
            }
        }

        /// <summary>
        /// Write in the specified file the delivery data
        /// </summary>
        public void WriteDeliveryData()
        {
            // Newtonsoft writes the public instance state (DeliveryGroups, usedIds,
            // NumberOfTimes); static members and the private path are left out.
            var json = JsonConvert.SerializeObject(this, Formatting.Indented);
            File.WriteAllText(filepath, json);
        }

        public void WriteDeliveryData(List<DeliveryGroup> deliveryGroups)
        {
            // The list is replaced before saving, and usedIds is not recomputed here.
            this.DeliveryGroups = deliveryGroups;
            WriteDeliveryData();
        }

        /// <summary>
        /// Get the data from the JSON file
        /// </summary>
        public void GetDeliveryData()
        {
            try
            {
                // Cleared first so that ids from removed groups do not linger.
                usedIds = new HashSet<int>();
                var jsonString = "";
                FileInfo fileinfo = new FileInfo(filepath);
                if (fileinfo.Exists)
                {
                    jsonString = File.ReadAllText(filepath);

                    var res = JsonConvert.DeserializeObject<DeliveryGroupHandler>(jsonString);
                    // Only the group list is taken from the file; the stored usedIds is ignored
                    // and rebuilt below.
                    this.DeliveryGroups = res.DeliveryGroups;


                }

                // When the file is missing, the groups already in memory are used instead.
                foreach (var deliveryGroup in this.DeliveryGroups)
                {
                    if (deliveryGroup.Items.Count > 0)
                    {
                        foreach (var id in deliveryGroup.Items)
                        {
                            usedIds.Add(id);
                        }
                    }
                }
                CheckDeliveryGroupAll();

            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Returns the element ids given the delivery group name
        /// </summary>
        /// <param name="deliveryGroupname">Delivery group name</param>
        /// <returns></returns>
        public List<int> GetElementIds(string deliveryGroupname)
        {
            List<int> retVal = new List<int>();
            int qty = DeliveryGroups.Count(d => d.Name == deliveryGroupname);

            // This is the group's own list, not a copy, so changing it changes the group. An
            // unknown name gives a new empty list.
            if (qty > 0)
                retVal = DeliveryGroups.First(d => d.Name == deliveryGroupname).Items;

            return retVal;
        }
    }
}

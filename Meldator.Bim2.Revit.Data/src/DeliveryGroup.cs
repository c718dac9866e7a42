/*
 * Holds a named delivery group and the integer ids of its items, named NONE by default. All
 * constructors except the one taking a list start with an empty item list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Meldator.Bim2.Revit.Data
{
    public class DeliveryGroup
    {
        public string Name { get; set; } = "NONE";
        public string UniqueId { get; set; }
        public List<int> Items { get; set; }

        public DeliveryGroup()
        {
            Items = new List<int>();
        }

        public DeliveryGroup(string name, List<int> items)
        {
            Name = name;
            Items = items;
        }

        public DeliveryGroup(string name)
        {
            Name = name;
            Items = new List<int>();
        }

        public void AddItem(int id)
        {
            // Skips ids already present, so adding 5 twice leaves one entry.
            if (!Items.Contains(id))
                Items.Add(id);
        }
    }
}

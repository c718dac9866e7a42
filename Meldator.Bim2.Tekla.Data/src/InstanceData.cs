using System.Collections.Concurrent;
using System.Collections.Generic;
using Meldator.Bim2.Common.CadLink;
using Newtonsoft.Json;

namespace Meldator.Bim2.Tekla.Data
{
    /// <summary>
    /// The products handed to the plug-ins, by the key their component carries ("Typeverbinding");
    /// every instance shares one store for the Tekla process.
    /// </summary>
    public class InstanceData
    {
        private static readonly ConcurrentDictionary<string, GenerateEventWrapper> Instances = new ConcurrentDictionary<string, GenerateEventWrapper>();

        public void AddInstance(string key, GenerateEventWrapper data) => Instances[key] = data;

        /// <summary>
        /// Adds each event under the hash of its Bim model, the key its component gets.
        /// </summary>
        public void AddInstances(List<GenerateEvent> generateEvents)
        {
            foreach (var generateEvent in generateEvents)
            {
                if (generateEvent != null)
                {
                    AddInstance(DataHashCreator.Create64CharHash(JsonConvert.SerializeObject(generateEvent.Bim)), new GenerateEventWrapper(generateEvent));
                }
            }
        }

        /// <summary>
        /// The product of a key; null when none was added.
        /// </summary>
        public GenerateEventWrapper GetInstance(string key) => key != null && Instances.TryGetValue(key, out var data) ? data : null;
    }
}

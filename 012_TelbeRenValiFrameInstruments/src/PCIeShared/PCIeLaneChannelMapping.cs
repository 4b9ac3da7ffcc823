/*
 * Keeps the lane-to-channel maps for the generator and the analyzer. Each map is a pair of
 * parallel parameter arrays, one of lane numbers and one of channel names, kept at matching
 * indexes. The Define methods check the channel count and replace a whole map at once, and
 * InitializeIfEmpty seeds lane 0 with the first available channel. Lookups read the stored map
 * only when MapLanesToInstrumentChannels is true; otherwise they return the first available
 * identifier. With mapping on, a map must be stored before any lookup, or the lookup throws.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;
using System;

namespace TelbeRen.ValiFrame.Instruments.PCIeShared
{
    /// <summary>
    /// Provides settings and methods for mapping lanes to generator and analyzer channels
    /// </summary>
    public class PCIeLaneChannelMapping
    {
        /// <summary>
        /// If true, lanes are mapped to the channels defined via this process. If false, the Tx+ and Rx+ connectors
        /// of the DUT board as defined in the connection diagram are directed to the generator's CH1 and the 
        /// analyzer's CH1, respectively
        /// </summary>
        public bool MapLanesToInstrumentChannels { get; set; }

        /// <summary>
        /// Yields the four backing arrays in a fixed order: generator keys, generator values,
        /// analyzer keys, analyzer values.
        /// </summary>
        public IEnumerable<IVFParameter> UserParameters
        {
            get
            {
                yield return GeneratorChannelMapLaneNumberKeys;
                yield return GeneratorChannelMapChannelNameValues;
                yield return AnalyzerChannelMapLaneNumberKeys;
                yield return UserSelectedAnalyzerChannelMapChannelNamesValues;
            }
        }

        /// <summary>
        /// Hide all parameters here since they are only used internally
        /// </summary>
        public void Initialize(bool mapLanesToInstrumentChannels)
        {
            // Sets the flag and hides the arrays; any stored maps stay as they are.
            MapLanesToInstrumentChannels = mapLanesToInstrumentChannels;
            GeneratorChannelMapLaneNumberKeys.AccessRights.SetValues(VFAccessRights.NotVisible);
            GeneratorChannelMapChannelNameValues.AccessRights.SetValues(VFAccessRights.NotVisible);
            AnalyzerChannelMapLaneNumberKeys.AccessRights.SetValues(VFAccessRights.NotVisible);
            UserSelectedAnalyzerChannelMapChannelNamesValues.AccessRights.SetValues(VFAccessRights.NotVisible);
        }

        /// <summary>
        /// The generator map is seeded whenever it is empty and reads index 0, so the generator
        /// list must not be empty then. The analyzer seed is skipped for an empty list, which
        /// leaves that map empty.
        /// </summary>
        public void InitializeIfEmpty(List<string> availableGeneratorChannelIdentifiers, List<string> availableAnalyzerChannelIdentifiers)
        {
            if (GeneratorChannelMapChannelNameValues.Count == 0)
            {
                DefineLaneToGeneratorChannelIdentifierMapping(new Dictionary<int, string>
                {
                    { 0, availableGeneratorChannelIdentifiers[0] }
                });
            }

            if (UserSelectedAnalyzerChannelMapChannelNamesValues.Count == 0 && availableAnalyzerChannelIdentifiers.Count > 0)
            {
                DefineLaneToAnalyzerChannelIdentifierMapping(new Dictionary<int, string>
                {
                    { 0, availableAnalyzerChannelIdentifiers[0] }
                });
            }
        }

        /// <summary>
        /// The check runs before storing, so a rejected map throws and leaves the previous map in
        /// place.
        /// </summary>
        public void DefineLaneToGeneratorChannelIdentifierMapping(Dictionary<int, string> newMap)
        {
            CheckMaxNumChannels(newMap);
            StoreKeyValuePairs(newMap, GeneratorChannelMapLaneNumberKeys, GeneratorChannelMapChannelNameValues);
        }

        public void DefineLaneToAnalyzerChannelIdentifierMapping(Dictionary<int, string> newMap)
        {
            CheckMaxNumChannels(newMap);
            StoreKeyValuePairs(newMap, AnalyzerChannelMapLaneNumberKeys, UserSelectedAnalyzerChannelMapChannelNamesValues);
        }

        /// <summary>
        /// Checks if the chosen lane -> channel mapping is valid
        /// </summary>
        private void CheckMaxNumChannels(Dictionary<int, string> newMap)
        {
            // With the multi-channel feature there is no limit, so any number of distinct channels
            // is accepted.
            if (PCIeFeatures.IsMultiChannelAvailable())
            {
                return;
            }

            // Counts distinct channel names, so lanes that share a channel count once. Example:
            // {0:"A", 1:"B", 2:"A"} gives 2 and passes; adding 3:"C" gives 3 and throws.
            var distinctChannels = new List<string>();
            foreach (var newMapValue in newMap.Values)
            {
                if (!distinctChannels.Contains(newMapValue))
                {
                    distinctChannels.Add(newMapValue);
                }
            }

            if (distinctChannels.Count > 2)
            {
                throw new Exception("Maximum number of channels exceeded. Without the ParallelMultilane feature only 2 channels can be used at a time.");
            }
        }

        /// <summary>
        /// Returns the channel name mapped to the given lane, or the first available channel if lanes are not mapped
        /// Does not check the availableGeneratorChannelIdentifiers list
        /// </summary>
        public string GetGeneratorChannelIdentifierMappedToLane(int lane, List<string> availableGeneratorChannelIdentifiers)
        {
            // With mapping off the lane is ignored and the first available identifier is returned,
            // so that list needs at least one entry.
            if (MapLanesToInstrumentChannels)
            {
                return GetChannelMappedToLane(lane, GeneratorChannelMapLaneNumberKeys, GeneratorChannelMapChannelNameValues);
            }
            return availableGeneratorChannelIdentifiers[0];
        }

        /// <summary>
        /// Example: a stored map {0:"A", 1:"B", 2:"A"} with lane 0 finds "A" and returns ["B"]. The
        /// stored map is filtered even when mapping is off, against the first available identifier.
        /// </summary>
        public List<string> GetGeneratorChannelIdentifiersMappedToOtherLanes(int lane, List<string> availableGeneratorChannelIdentifiers)
        {
            var mappedChannelName = GetGeneratorChannelIdentifierMappedToLane(lane, availableGeneratorChannelIdentifiers);
            return new List<string>(GetValues(GeneratorChannelMapChannelNameValues).Where(channelName => channelName != mappedChannelName).Distinct());
        }

        /// <summary>
        /// Returns the channel name mapped to the given lane, or the first available channel if lanes are not mapped
        /// Does not check the availableAnalyzerChannelIdentifiers list
        /// </summary>
        public string GetAnalyzerChannelIdentifierMappedToLane(int lane, List<string> availableAnalyzerChannelIdentifiers)
        {
            if (MapLanesToInstrumentChannels)
            {
                return GetChannelMappedToLane(lane, AnalyzerChannelMapLaneNumberKeys, UserSelectedAnalyzerChannelMapChannelNamesValues);
            }
            return availableAnalyzerChannelIdentifiers[0];
        }

        /// <summary>
        /// Works like the generator version, but on the analyzer arrays: it returns every distinct
        /// stored channel except the one for this lane.
        /// </summary>
        public List<string> GetAnalyzerChannelIdentifiersMappedToOtherLanes(int lane, List<string> availableAnalyzerChannelIdentifiers)
        {
            var mappedChannelName = GetAnalyzerChannelIdentifierMappedToLane(lane, availableAnalyzerChannelIdentifiers);
            return new List<string>(GetValues(UserSelectedAnalyzerChannelMapChannelNamesValues).Where(channelName => channelName != mappedChannelName).Distinct());
        }

        public int GetNumberOfConfiguredAnalyzerChannels()
        {
            // When mapping is off, a single analyzer channel is reported regardless of the stored
            // map; lanes that share a channel count it once.
            return MapLanesToInstrumentChannels ? GetValues(UserSelectedAnalyzerChannelMapChannelNamesValues).Distinct().Count() : 1;
        }

        /// <summary>
        /// A map counts as present if there are lane numbers or the first channel name is
        /// non-empty. The two arrays must then have the same length. The first matching lane wins;
        /// a missing lane or a missing map throws, each with its own message.
        /// </summary>
        private static string GetChannelMappedToLane(int lane, VFNumberArray1D laneNumbers, VFStringArray1D channelNames)
        {
            bool mappingDefined = laneNumbers.Count > 0;
            bool mappingNotEmpty = channelNames.Count > 0 && !channelNames[0].IsNullOrEmpty();
            if (mappingDefined || mappingNotEmpty)
            {
                if (laneNumbers.Count != channelNames.Count)
                {
                    throw new Exception("Configuration corrupt: number of elements in " + laneNumbers.Name + " does not match the number of elements in " + channelNames.Name + ".");
                }
                for (int i = 0; i < laneNumbers.Count; i++)
                {
                    // Compares the stored lane number with the requested lane by value; any later
                    // duplicate of the same lane is never reached.
                    if (laneNumbers[i] == lane)
                    {
                        return channelNames[i];
                    }
                }
                throw new Exception(string.Format("Could not find lane {0} defined in channel mapping", lane));
            }
            throw new Exception("No channel mapping defined");
        }

        /// <summary>
        /// Copies the channel names into a new list, so the LINQ filtering in callers runs on that
        /// copy.
        /// </summary>
        private static List<string> GetValues(VFStringArray1D channelNames)
        {
            var channelNameList = new List<string>();
            foreach (string val in channelNames.Value)
            {
                channelNameList.Add(val);
            }
            return channelNameList;
        }

        /// <summary>
        /// Clears both arrays and appends each pair at the same index, in the dictionary's own
        /// order, so keys and values stay aligned. The new contents are then stored as each array's
        /// Default as well.
        /// </summary>
        private static void StoreKeyValuePairs(Dictionary<int, string> dictionary, VFNumberArray1D keys, VFStringArray1D values)
        {
            keys.Clear();
            values.Clear();
            foreach (var pair in dictionary)
            {
                keys.Add(pair.Key);
                values.Add(pair.Value);
            }
            keys.Default = keys.Value;
            values.Default = values.Value;
        }

        /// <summary>
        /// The names given here appear in the mismatch error message in GetChannelMappedToLane.
        /// </summary>
        private VFNumberArray1D GeneratorChannelMapLaneNumberKeys { get; } = new VFNumberArray1D("Generator Channel Map Keys");
        private VFStringArray1D GeneratorChannelMapChannelNameValues { get; } = new VFStringArray1D("Generator Channel Map Values");
        private VFNumberArray1D AnalyzerChannelMapLaneNumberKeys { get; } = new VFNumberArray1D("Analyzer Channel Map Keys");
        private VFStringArray1D UserSelectedAnalyzerChannelMapChannelNamesValues { get; } = new VFStringArray1D("Analyzer Channel Map Values");
    }
}

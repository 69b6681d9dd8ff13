/*
 * Parses a device's connector text into Connector records and turns their summed quantities into a
 * block height. GetConnectors feeds both BlockHeight overloads. One overload converts the larger
 * side's count into a height using the spacing settings. The other returns the raw row count,
 * which the canvas drawing multiplies by its own row pitch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using TelneBex.Properties;

namespace TelneBex.Additional
{
    public static class BlockCalculations
    {
        /// <summary>
        /// Each connector reads as Layer:Quantity_Info(Description\ so for "SDI:2_BNC(Video\" group
        /// 2 is "SDI", group 4 is "2", group 6 is "BNC" and group 10 is "Video".
        /// </summary>
        private static Regex _connectorsRegex = new Regex(@"((.[^:]+)(:)(\d+)(_)((^$)|([^(]*))?([(])([^\\]+)?([\\])?)");

        public static List<Connector> GetConnectors(string connectors, List<string> typesOfSignal)
        {
            var connectorsList = new List<Connector>();

            if (string.IsNullOrEmpty(connectors))
                return connectorsList;

            if (_connectorsRegex.IsMatch(connectors))
            {
                var matches = _connectorsRegex.Matches(connectors);
                foreach (Match match in matches)
                {
                    // Matching the matched text again gives the same groups, which are then read
                    // by index.
                    var currConnector = _connectorsRegex.Match(match.Value);
                    var connector = new Connector();

                    connector.Layer = currConnector.Groups[2].Value;
                    connector.Quantity = currConnector.Groups[4].Value;
                    connector.ConnectorInfo = currConnector.Groups[6].Value;
                    connector.Description = currConnector.Groups[10].Value;

                    // An empty signal-type list keeps every connector; otherwise only connectors
                    // whose Layer is in the list are kept.
                    if (typesOfSignal.Count == 0)
                    {
                        connectorsList.Add(connector);
                    }
                    else
                    {
                        if (typesOfSignal.Contains(connector.Layer))
                            connectorsList.Add(connector);
                    }
                }
            }

            return connectorsList;
        }

        public static double BlockHeight(List<Connector> listIns, List<Connector> listOuts)
        {
            // Quantity always holds digits because of the regex, so Convert only fails on values
            // beyond the int range.
            int countInputs = listIns.Sum(x => Convert.ToInt32(x.Quantity));
            int countOutputs = listOuts.Sum(x => Convert.ToInt32(x.Quantity));

            var lineHeight = Properties.Settings.Default.SpaceHeight;
            // With line height L the result is (max+1)·L+4 when the extra space is on and
            // (max−1)·L+12 when it is off; e.g. L=20 with 3 inputs and 5 outputs and the flag on
            // gives 5·20+8+16=124.
            var firstLastLine = Properties.Settings.Default.AddFirstLastSpace ? lineHeight - 4 : -lineHeight + 4;

            var blockHeight = countInputs < countOutputs ? countOutputs * lineHeight + 8 + firstLastLine : countInputs * lineHeight + 8 + firstLastLine;

            return blockHeight;
        }

        public static double BlockHeight(List<Connector> listIns, List<Connector> listOuts, bool Quantity)
        {
            int countInputs = listIns.Sum(x => Convert.ToInt32(x.Quantity));
            int countOutputs = listOuts.Sum(x => Convert.ToInt32(x.Quantity));

            // Returns the larger quantity sum as a row count; empty lists give 0.
            var blockHeight = countInputs < countOutputs ? countOutputs : countInputs;

            return blockHeight;
        }
    }
}

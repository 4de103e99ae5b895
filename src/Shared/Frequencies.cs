/*
 * Builds the list of channel values offered for a device's bandwidth. Frequency copies one
 * FrequencyInfoEntry into a string value, its transmit type, bonding channel and a 0/1 type flag,
 * and orders by that value numerically. Frequencies collects entries through AddFrequency, and
 * GetSortedList sorts them and returns strings: every entry not limited to 40 MHz for 20 MHz
 * bandwidth, a midpoint per Low-bonded entry for 40 MHz, and nothing for any other bandwidth.
 */
using System;
using System.Collections.Generic;

namespace Shared
{
    public class Frequency : IComparable<Frequency>
    {
        public enum BondingChannelEnum
        {
            None,
            Low,
            High
        }

        public enum TransmitTypeEnum
        {
            Deny,
            Allow,
            Only40MHZ
        }

        public enum TypeEnum
        {
            Normal,
        }

        public const uint AUTO_FREQUENCY = 0xffffffff;

        public string Value { get; set; }
        public int TransmitType { get; set; }
        public int BondingChannel { get; set; }
        public int Type { get; set; }

        public Frequency(FrequencyInfoEntry frequencyInfoEntry)
        {
            // Stores the frequency divided by 1000 as text; CompareTo parses it with int.Parse, so
            // it must come out as an integer string.
            Value = (frequencyInfoEntry.Frequency / 1000).ToString();
            TransmitType = (int)frequencyInfoEntry.TransmitType;
            BondingChannel = (int)frequencyInfoEntry.BoundingChannel;
            // Any one of the three flags equal to 1 gives Type 1; the branches differ only in
            // which flag they test.
            if (frequencyInfoEntry.IsTypeDfs == 1)
            {
                Type = 1;
            }
            else if (frequencyInfoEntry.IsTypeDfsLongCac == 1)
            {
                Type = 1;
            }
            else if (frequencyInfoEntry.IsTypeEtsi == 1)
            {
                Type = 1;
            }
            else
            {
                Type = 0;
            }
        }

        public int CompareTo(Frequency other)
        {
            int val = int.Parse(Value);
            int otherVal = int.Parse(other.Value);
            if (val == otherVal)
                return 0;
            // Numeric, not text, order: "900" sorts before "1000".
            return val <= otherVal ? -1 : 1;
        }
    }

    public class Frequencies
    {
        private readonly List<Frequency> _mRawList = new List<Frequency>();

        #region Public API

        public void AddFrequency(Frequency frequency)
        {
            _mRawList.Add(frequency);
        }

        public string[] GetSortedList(DeviceInfo deviceInfo)
        {
            // Sorts the stored list in place, so the entry after a Low-bonded one is the next
            // higher value.
            _mRawList.Sort();
            List<string> frequencies = new List<string>();

            for (int i = 0; i < _mRawList.Count; ++i)
            {
                if (deviceInfo.Bandwidth == Bandwidth._20M && _mRawList[i].TransmitType != (int)Frequency.TransmitTypeEnum.Only40MHZ) 
                {
                    frequencies.Add(_mRawList[i].Value);
                }
                else if (deviceInfo.Bandwidth == Bandwidth._40M) 
                {
                    if (_mRawList[i].BondingChannel == (int)Frequency.BondingChannelEnum.Low) // take the lower one only, since the upper one will be only "Low + 40MHz" 
                    {
                        int v1 = int.Parse(_mRawList[i].Value);
                        int v2 = int.Parse(_mRawList[i+1].Value);
                        // Midpoint of the pair with integer division, e.g. 5180 and 5200 give
                        // "5190".
                        frequencies.Add(((v1 + v2) / 2).ToString());     
                    }
                }
            }

            return frequencies.ToArray();
        }
        #endregion Public API
    }
}

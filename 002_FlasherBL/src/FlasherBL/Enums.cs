/*
 * Maps enum values to and from the text of their DescriptionAttribute, falling back to the value's
 * name where no attribute is present, so display lists and reverse lookups work for any enum.
 * CUsbInfo carries the USB device details and raw serial numbers that CUtils.GetAvailableUsbPorts
 * stores by index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace FlasherBL
{
    public static class CEnumUtils
    {
        public static String GetDescription(Enum value)
        {
            // A value with no named field, such as an undefined number or a flags combination,
            // leaves fi null and falls back to ToString.
            FieldInfo fi = value.GetType().GetField(value.ToString());
            if (fi != null)
            {
                DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (attributes.Length > 0)
                {
                    return attributes[0].Description;
                }
            }
            return value.ToString();
        }

        public static String GetDescription(Type enumType, Object value)
        {
            // Undefined values skip the cast and come back as their plain text.
            if (Enum.IsDefined(enumType, value))
            {
                return GetDescription((Enum)Enum.ToObject(enumType, value));
            }
            return value.ToString();
        }

        public static IList ToList(Type type)
        {
            // Each entry pairs a value with its description, in the order Enum.GetValues returns
            // them.
            ArrayList list = new ArrayList();
            foreach (Enum value in Enum.GetValues(type))
            {
                list.Add(new KeyValuePair<Enum, String>(value, GetDescription(value)));
            }
            return list;
        }

        static public String[] GetDescriptiveNames(Type type)
        {
            Array values = Enum.GetValues(type);
            List<String> names = new List<String>(values.Length);
            foreach (Enum value in values)
            {
                names.Add(GetDescription(value));
            }
            return names.ToArray();
        }

        static public object GetEnumValueOf(string description, Type enumType)
        {
            // Returns the first value whose description matches exactly and case-sensitively.
            // Because descriptions fall back to names, the name of a value without an attribute
            // also matches. No match throws.
            foreach (string str in Enum.GetNames(enumType))
            {
                if (GetDescription((Enum)Enum.Parse(enumType, str)).Equals(description))
                {
                    return Enum.Parse(enumType, str);
                }
            }
            throw new ArgumentException("String is not an enum value description.");
        }
    }

    public class CUsbInfo
    {
        private List<string> _usbSerialNumbers;
        private List<string> _usbDeviceInfo;

        public List<string> UsbDeviceInfo
        {
            get { return _usbDeviceInfo; }
            set { _usbDeviceInfo = value; }
        }

        public List<string> UsbSerialNumbers
        {
            get { return _usbSerialNumbers; }
            set { _usbSerialNumbers = value; }
        }
    }
}

/*
 * Carries one skill network message and converts it to and from the object array sent over Photon,
 * placing each public field at its reflection index. Sender and receiver must see the same field
 * order.
 */
using System;
using System.Reflection;
using System.Text;
using System.Collections.Generic;

namespace DashLegends
{
    public class SkillNetworkPacket
    {
        public short ID;
        public string NetworkID_Behaviour;
        public string NetworkID_Caster;
        public string Targets;
        public Dictionary<short, object> Data;

        public object[] Serialize()
        {
            FieldInfo[] fields = this.GetType().GetFields();
            var _fields = new object[fields.Length];

            var i = 0;
            foreach(FieldInfo field in fields)
            {
                _fields[i++] = field.GetValue(this);
            }

            return _fields;
        }

        public SkillNetworkPacket Deserialize(object[] data)
        {
            FieldInfo[] fields = this.GetType().GetFields();

            if(data == null || data.Length < fields.Length)
            {
                throw new ArgumentException("Packet data does not contain all fields", "data");
            }

            // Every slot is checked before any is assigned, so a rejected array leaves the packet
            // unchanged; extra trailing elements are ignored, and null is allowed only for
            // reference-type fields, so a null or boxed int ID fails.
            for(int j = 0; j < fields.Length; j++)
            {
                var value = data[j];
                var type = fields[j].FieldType;
                var matches = value == null ? !type.IsValueType : type.IsInstanceOfType(value);

                if(!matches)
                {
                    throw new ArgumentException("Packet field " + fields[j].Name + " has an unexpected type", "data");
                }
            }

            int i = 0;
            foreach(FieldInfo field in fields)
			{
                field.SetValue(this, data[i++]);
			}

            return this;
        }

        private int GetSize(string field)
        {
            return !String.IsNullOrEmpty(field) ? Encoding.Unicode.GetByteCount(field) : 0;
        }

        public int Size()
        {
            var total = 0;

            // ID is a short, hence 2 bytes; strings count UTF-16 bytes, so behaviour "30", caster
            // "1" and empty Targets total 2 + 4 + 2 + 0 = 8, with Data not counted.
            total += 2; // For the 'ID' property
            total += GetSize(NetworkID_Behaviour);
            total += GetSize(NetworkID_Caster);
            total += GetSize(Targets);

            return total;
        }
    }
}

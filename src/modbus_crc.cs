using System;

namespace CDPM_CFG
{
    class modbus_crc
    {
        /// <summary>
        /// Runs over the first len bytes of data starting from 0xFFFF, so len must not exceed
        /// data.Length. A len of zero returns 0xFFFF.
        /// </summary>
        public UInt16 GetCRC16(byte[] data, int len)
        {
            int i, j;
            UInt16 hh = 0xFFFF;

            for (i = 0; i < len; i++)
            {
                hh = (UInt16)(hh ^ data[i]);
                for (j = 0; j < 8; j++)
                {
                    if ((hh & 0x0001) == 0x01)
                    {
                        hh = (UInt16)((hh >> 1) ^ 0xA001);
                    }
                    else
                    {
                        hh = (UInt16)(hh >> 1);
                    }
                }
            }
            return hh;
        }
    }
}

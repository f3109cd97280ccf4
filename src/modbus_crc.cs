/*
 * Computes the Modbus CRC-16 over the first len bytes of data, starting from 0xFFFF and shifting
 * right with the reflected polynomial 0xA001 once per bit.
 */
using System;

namespace CDPM_CFG
{
    class modbus_crc
    {
        public UInt16 GetCRC16(byte[] data, int len)
        {
            int i, j;
            UInt16 crc = 0xFFFF;

            for (i = 0; i < len; i++)
            {
                crc = (UInt16)(crc ^ data[i]);
                for (j = 0; j < 8; j++)
                {
                    if ((crc & 0x0001) == 0x01)
                    {
                        crc = (UInt16)((crc >> 1) ^ 0xA001);
                    }
                    else
                    {
                        crc = (UInt16)(crc >> 1);
                    }
                }
            }
            // With len 0 the loop never runs and 0xFFFF is returned.
            return crc;
        }
    }
}

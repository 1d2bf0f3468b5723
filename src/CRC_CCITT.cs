/*
 * Implements a configurable CRC by shifting message bits one at a time into the low end of a
 * register of _width bits, XORing in the polynomial whenever a set bit drops out of the top.
 * Because data enters at the bottom, the crc property finishes on a copy by pushing _width zero
 * bits through before output reflection and the final XOR. Init sets the parameters and register,
 * ProceedOneByte advances it, and Reset restores the starting value.
 */
using System;

class CRC_CCITT
{
    /// <summary>
    /// Reverses the lowest b bits of v and keeps higher bits, the same as the reflection in CRC.
    /// </summary>
    public uint Reflect(uint v, int b)
    {
        int i;
        uint t = v;
        for (i = 0; i < b; i++)
        {
            if ((t & 1) != 0)
                v |= Bitmask(b - 1 - i);
            else
                v &= ~Bitmask(b - 1 - i);
            t >>= 1;
        }
        return v;

    }
    public CRC_CCITT()
    {
    }
    private int _width = 0;
    private UInt32 _poly = 0;
    private UInt32 _crc = 0;
    private UInt32 _crcInit = 0;
    private bool _reflectIn = false;
    private bool _reflectOut = false;
    private UInt32 _cm_xorout = 0;
    public void Init(int width, UInt32 poly, bool reflectIn, bool reflectOut, UInt32 cm_xorout, UInt32 cmInit)
    {
        _width = width;
        _poly = poly;
        _reflectIn = reflectIn;
        _reflectOut = reflectOut;
        _cm_xorout = cm_xorout;
        _crc = cmInit;
        _crcInit = cmInit;
    }
    public void Init()
    {
        UInt32 cm_poly = 0x1021;
        UInt32 cm_init = 0xffff;
        bool cm_refin = false;
        bool cm_refout = false;
        UInt32 cm_xorout = 0x0000;


        Init(16, cm_poly, cm_refin, cm_refout, cm_xorout, cm_init);
    }
    private UInt32 WideMask(int width)
    {
        return (UInt32)(((1 << (width - 1)) - 1) << 1) | ((UInt32)1);
    }

    private UInt32 Bitmask(int offset)
    {
        return ((UInt32)1 << offset);
    }
    /// <summary>
    /// width counts the input bits taken from b, highest first, while _width sizes the register;
    /// e.g. width 4 consumes bits 3 down to 0.
    /// </summary>
    private UInt32 OneByte(UInt32 startcrc, Byte b, int width)
    {
        UInt32 topBit = Bitmask(_width - 1);
        UInt32 ib = b;
        if (_reflectIn)
        {
            ib = Reflect(ib, 8);
        }

        for (int jj = 0; jj < width; jj++)
        {
            // The top bit is captured before the shift discards it, and decides whether the
            // polynomial is applied after the new bit enters.
            UInt32 topBitcrc = startcrc & topBit;

            startcrc <<= 1;

            UInt32 bit = ib & Bitmask(width - 1 - jj); //if in input is 0 or 1
            if (bit != 0)
                bit = 1;
            startcrc |= bit;

            if (topBitcrc != 0)
            {
                startcrc ^= _poly;
            }

            startcrc &= WideMask(_width);
        }
        return startcrc;
    }

    public UInt32 crc //preg CRC regitster from class
    {

        get
        {

            UInt32 retCrc = _crc;
            // Appends _width zero bits: for width 16 two zero bytes with no partial step, since 16
            // % 8 is 0; width 12 would use one byte and then 4 bits.
            for (int jj = 0; jj < _width / 8; jj++)
            {
                retCrc = OneByte(retCrc, 0, 8);
            }

            if (_width % 8 != 0)
            {
                retCrc = OneByte(retCrc, 0, _width % 8);
            }

            if (_reflectOut)
            {
                retCrc = _cm_xorout ^ Reflect(retCrc, _width);
            }
            else
            {
                retCrc = _cm_xorout ^ retCrc;
            }

            return retCrc;

        }
    }

    public void Reset()
    {
        // Restores the initial value given to the last Init, leaving the parameters unchanged.
        _crc = _crcInit;
    }

    public void ProceedOneByte(Byte b)
    {
        _crc = OneByte(_crc, b, 8);
    }
}

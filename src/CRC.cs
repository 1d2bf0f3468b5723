/*
 * Computes checksums of bytes, files and streams with a bit-by-bit polynomial-division register.
 * Each algorithm sets the register's width, polynomial, initial value, input and output
 * reflection, and final XOR. Init or InitCustom selects a setup and resets the register. crcNext
 * then feeds one byte at a time, and the crc property reads the finished value without changing
 * the register, so it can be read mid-stream. Custom setups and three of the 16-bit presets are
 * handed to a CRC_CCITT instance, whose own register replaces cm_reg for both feeding and reading.
 * GetFileCrc and the GetStreamCrc overloads reset both registers and run the whole input through
 * crcNext.
 */
using System;
using System.IO;

public class CRC
{
    public enum CRCalgorithm
    {
        CRC8,
        CRC8_reversed,

        CRC16,
        CRC16_arc,
        CRC16_reversed,
        CRC16_lha,
        CRC16_ccitt,
        CRC16_ccitt_reversed,
        CRC16_zmodem,

        CRC32,
        CRC32_reversed,
        CRC32_bzip2,
        CRC32_jamcrc,
        CRC24,
        CRC_custom
    }

    /// <summary>
    /// Decides which engine crcNext and crc use: CRC16_ccitt, CRC16_zmodem, CRC16_ccitt_reversed
    /// and CRC_custom go to the ccitt object, every other value to the cm_ fields.
    /// </summary>
    private CRC.CRCalgorithm UsedAlgorithm;

    /// <summary>
    /// Clears every parameter and the register; refin and refout reset to true, so each direct
    /// preset in Init sets them again explicitly.
    /// </summary>
    private void CleanUp()
    {
        cm_width = 0;
        cm_poly = 0;
        cm_init = 0;
        cm_refin = true;
        cm_refout = true;
        cm_xorout = 0;
        cm_reg = 0;
    }
    /// <summary>
    /// Holds the parameters and register for the delegated algorithms for the object's whole life;
    /// Init and InitCustom reconfigure it rather than replacing it.
    /// </summary>
    private CRC_CCITT ccitt = new CRC_CCITT();

    /* CRC algorithm parameters */
    private int cm_width = 0;
    private UInt32 cm_poly = 0;
    private UInt32 cm_init = 0;
    private bool cm_refin = true;
    private bool cm_refout = true;
    private UInt32 cm_xorout = 0;

    /* CRC computation register */
    private UInt32 cm_reg = 0;

    /// <summary>
    /// The CleanUp call is repeated inside Init, so the default state is plain CRC32.
    /// </summary>
    public CRC()
    {
        CleanUp();
        this.Init(CRCalgorithm.CRC32);
    }

    /// <summary>
    /// Passing CRC_custom throws from Init; for a custom setup use the default constructor and then
    /// InitCustom.
    /// </summary>
    public CRC(CRC.CRCalgorithm a)
    {
        this.Init(a);
    }

    //Custom algorithm
    public void InitCustom(int width, UInt32 poly, bool reflectIn, bool reflectOut, UInt32 xoroutMask, UInt32 InitValue)
    {
        // CleanUp leaves cm_width at 0, which does no harm because CRC_custom always routes
        // through ccitt; InitValue becomes both its starting register and the value its Reset
        // restores.
        CleanUp();
        UsedAlgorithm = CRCalgorithm.CRC_custom;
        ccitt.Init(width, poly, reflectIn, reflectOut, xoroutMask, InitValue);
    }
    public void Init(CRC.CRCalgorithm a)
    {
        CleanUp();

        // The check comes before UsedAlgorithm is assigned, so a rejected call leaves the
        // algorithm unchanged but the parameters already cleared.
        if (a == CRCalgorithm.CRC_custom)
        {
            throw (new Exception("The CRCalgorithm.CRC_custom value can not be used in the function"));
        }

        UsedAlgorithm = a;
        switch (a)
        {
            case CRCalgorithm.CRC8:
                cm_width = 8;
                cm_poly = 0xe0;
                cm_init = 0x00;
                cm_refin = false;
                cm_refout = false;
                cm_xorout = 0x00;
                // Every direct preset ends by loading cm_reg with cm_init so the next crcNext
                // starts a fresh checksum.
                cm_reg = cm_init;
                break;
            case CRCalgorithm.CRC8_reversed:
                cm_width = 8;
                cm_poly = 0x07;
                cm_init = 0x00;
                cm_refin = true;
                cm_refout = true;
                cm_xorout = 0x00;
                cm_reg = cm_init;
                break;

            case CRCalgorithm.CRC32_reversed:
                cm_width = 32;
                cm_poly = 0xEDB88320;
                cm_init = 0xFFFFFFFF;
                cm_refin = false;
                cm_refout = false;
                cm_xorout = 0xFFFFFFFF;
                cm_reg = cm_init;
                break;
            case CRCalgorithm.CRC32:
                cm_width = 32;
                cm_poly = 0x04C11DB7;
                cm_init = 0xFFFFFFFF;
                cm_refin = true;
                cm_refout = true;
                cm_xorout = 0xFFFFFFFF;
                cm_reg = cm_init;
                break;
            case CRCalgorithm.CRC32_bzip2:
                cm_width = 32;
                cm_poly = 0x04C11DB7;
                cm_init = 0xFFFFFFFF;
                cm_refin = false;
                cm_refout = false;
                cm_xorout = 0xFFFFFFFF;
                cm_reg = cm_init;
                break;
            case CRCalgorithm.CRC32_jamcrc:
                cm_width = 32;
                cm_poly = 0x04C11DB7;
                cm_init = 0xFFFFFFFF;
                cm_refin = true;
                cm_refout = true;
                cm_xorout = 0x00;
                cm_reg = cm_init;
                break;

            case CRCalgorithm.CRC16_arc:
                cm_width = 16;
                cm_poly = 0x8005;
                cm_init = 0x0000;
                cm_refin = true;
                cm_refout = true;
                cm_xorout = 0x0000;
                cm_reg = cm_init;
                break;
            case CRCalgorithm.CRC16:
                cm_width = 16;
                cm_poly = 0x8005;
                cm_init = 0x0000;
                cm_refin = false;
                cm_refout = false;
                cm_xorout = 0x0000;
                cm_reg = cm_init;

                break;
            case CRCalgorithm.CRC16_reversed:
                cm_width = 16;
                cm_poly = 0xA001;
                cm_init = 0x0000;
                cm_refin = true;
                cm_refout = true;
                cm_xorout = 0x0000;
                cm_reg = cm_init;
                break;
            case CRCalgorithm.CRC16_lha:
                cm_width = 16;
                cm_poly = 0x4003;
                cm_init = 0x0000;
                cm_refin = true;
                cm_refout = true;
                cm_xorout = 0x0000;
                cm_reg = cm_init;
                break;

            case CRCalgorithm.CRC24:
                cm_width = 24;
                cm_poly = 0x1864cfb;
                cm_init = 0xb704ce;
                cm_refin = false;
                cm_refout = false;
                cm_xorout = 0x00;
                cm_reg = cm_init;
                break;
            // These three presets leave the cm_ fields at their cleared values; only the ccitt
            // object's parameters and register are used for them.
            case CRCalgorithm.CRC16_zmodem:
                ccitt.Init(16, 0x1021, false, false, 0x0000, 0x0000);

                break;
            case CRCalgorithm.CRC16_ccitt:
                // The parameterless overload selects polynomial 0x1021, initial value 0xFFFF, no
                // reflection and no final XOR.
                ccitt.Init();
                break;
            case CRCalgorithm.CRC16_ccitt_reversed:
                ccitt.Init(16, 0x8408, true, true, 0x0000, 0x0000);
                break;
        }
    }


    private UInt32 crcBitmask(int offset)
    {
        return ((UInt32)1 << offset);
    }

    /// <summary>
    /// Bytes must be fed in stream order; each call changes only the register of the active engine.
    /// </summary>
    public void crcNext(System.Byte ch)
    {
        if (UsedAlgorithm == CRCalgorithm.CRC16_ccitt
            || UsedAlgorithm == CRCalgorithm.CRC_custom
            || UsedAlgorithm == CRCalgorithm.CRC16_zmodem
            || UsedAlgorithm == CRCalgorithm.CRC16_ccitt_reversed)
        {

            ccitt.ProceedOneByte(ch);
            return;
        }

        int i;
        UInt32 b = ch;
        // topBit is the register's highest bit, e.g. 0x8000 for width 16; when it is set before a
        // shift, the polynomial is XORed in.
        UInt32 topBit = crcBitmask(cm_width - 1);

        if (cm_refin)
        {
            // Reflection reverses the byte's bit order, e.g. 0x01 becomes 0x80, so the byte's
            // lowest bit is divided first.
            b = crcReflect(b, 8);
        }

        // The byte enters the register's top eight bits: shifted left by 8 for width 16, by 24 for
        // width 32.
        cm_reg ^= b << (cm_width - 8);

        for (i = 0; i < 8; i++)
        { /* do eight times. */
            if (((cm_reg & topBit) != 0))
            {
                cm_reg = (cm_reg << 1) ^ cm_poly;
            }
            else
            {
                cm_reg <<= 1;
            }
            // The mask drops the bit pushed above the width after each shift; for width 32 the
            // UInt32 overflow already discards it and the mask is all ones.
            cm_reg &= crcWideMask();
        } /* do eight times. */
    }

    /// <summary>
    /// Works from a copy of the register, so reading it neither finishes nor resets the computation
    /// and more bytes may follow.
    /// </summary>
    public UInt32 crc //preg CRC regitster from class
    {
        get
        {
            UInt32 retval = 0;
            if (UsedAlgorithm == CRCalgorithm.CRC16_ccitt
                || UsedAlgorithm == CRCalgorithm.CRC_custom
                || UsedAlgorithm == CRCalgorithm.CRC16_zmodem
                || UsedAlgorithm == CRCalgorithm.CRC16_ccitt_reversed)
            {
                retval = ccitt.crc;
            }
            else
            {
                if (cm_refout)
                {
                    // The low cm_width bits are reversed before the final XOR.
                    retval = cm_xorout ^ crcReflect(cm_reg, cm_width);
                }
                else
                {
                    retval = cm_xorout ^ cm_reg;
                }
            }
            return retval;

        }
    }

    private UInt32 crcWideMask()
    {
        // Built so no shift by the full width happens: for 32, int 1 << 31 minus 1 wraps to
        // 0x7FFFFFFF, shifting gives 0xFFFFFFFE, OR 1 gives 0xFFFFFFFF, whereas 1 << 32 in C# is
        // 1.
        return (UInt32)(((1 << (cm_width - 1)) - 1) << 1) | ((UInt32)1);
    }

    /// <summary>
    /// Reverses the lowest b bits of v and keeps any bits above them; t keeps the original bits so
    /// writes to v don't disturb later reads, e.g. 0x0003 over 4 bits gives 0x000C.
    /// </summary>
    private UInt32 crcReflect(UInt32 v, int b)
    {
        int i;
        UInt32 t = v;
        for (i = 0; i < b; i++)
        {
            if ((t & 1) != 0)
                v |= crcBitmask(b - 1 - i);
            else
                v &= ~crcBitmask(b - 1 - i);
            t >>= 1;
        }
        return v;
    }

    public UInt32 GetFileCrc(String FileName)
    {
        UInt32 retval;
        FileStream fs = new FileStream(FileName, FileMode.Open, FileAccess.Read); //throws exception
        BinaryReader br = new BinaryReader(fs);
        // The whole file is read to its end before the reader and stream are closed.
        retval = GetStreamCrc(br);
        fs.Close();
        br.Close();
        return retval;
    }

    public UInt32 GetStreamCrc(BinaryReader binaryReader)
    {
        // Both registers are reset whichever engine is active, so one object can checksum several
        // inputs; an empty input yields the finalised initial value.
        cm_reg = cm_init;
        ccitt.Reset();
        try
        {
            // The loop ends only when ReadByte throws EndOfStreamException at the end of input;
            // other read errors propagate.
            while (true)
            {
                this.crcNext(binaryReader.ReadByte());
            }
        }
        catch (EndOfStreamException) { }

        return this.crc;

    }

    public UInt32 GetStreamCrc(Stream stream)
    {

        // Here ReadByte returns -1 at the end instead of throwing, which ends the loop.
        cm_reg = cm_init;
        ccitt.Reset();
        while (true)
        {
            int ch = stream.ReadByte();
            if (ch == -1) break;

            this.crcNext((byte)ch);
        }
        return this.crc;
    }
}

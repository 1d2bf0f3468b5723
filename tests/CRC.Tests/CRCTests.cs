/*
 * xUnit tests that feed the nine ASCII digits to CRC instances and compare against expected check
 * values, covering named algorithms, custom parameters, file and stream input, and restarting with
 * Init.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

public class CRCTests
{
    static readonly byte[] Check = Encoding.ASCII.GetBytes("123456789");

    /// <summary>
    /// crcNext takes one byte per call, so crc.crc accumulates over the calls until Init starts it
    /// again.
    /// </summary>
    static void Feed(CRC crc)
    {
        foreach (byte b in Check)
            crc.crcNext(b);
    }

    [Theory]
    [InlineData(CRC.CRCalgorithm.CRC32, 0xCBF43926u)]
    [InlineData(CRC.CRCalgorithm.CRC32_bzip2, 0xFC891918u)]
    [InlineData(CRC.CRCalgorithm.CRC8_reversed, 0x20u)]
    [InlineData(CRC.CRCalgorithm.CRC24, 0x21CF02u)]
    [InlineData(CRC.CRCalgorithm.CRC16_ccitt, 0xE5CCu)]
    [InlineData(CRC.CRCalgorithm.CRC16_ccitt_reversed, 0x0C73u)]
    public void NamedAlgorithmGivesCheckValue(CRC.CRCalgorithm algorithm, uint expected)
    {
        CRC crc = new CRC(algorithm);
        Feed(crc);
        Assert.Equal(expected, crc.crc);
    }

    [Theory]
    [InlineData(32, 0x04C11DB7u, false, false, 0xFFFFFFFFu, 0u, 0x765E7680u)]
    [InlineData(5, 0x15u, true, true, 0u, 0u, 0x07u)]
    public void CustomParametersGiveCheckValue(int width, uint poly, bool reflectIn, bool reflectOut, uint xorout, uint init, uint expected)
    {
        CRC crc = new CRC();
        crc.InitCustom(width, poly, reflectIn, reflectOut, xorout, init);
        Feed(crc);
        Assert.Equal(expected, crc.crc);
    }

    [Fact]
    public void FileCrcReadsTheWholeFile()
    {
        string path = Path.GetTempFileName();
        try
        {
            File.WriteAllBytes(path, Check);
            Assert.Equal(0xCBF43926u, new CRC(CRC.CRCalgorithm.CRC32).GetFileCrc(path));
        }
        finally
        {
            File.Delete(path);
        }
        // The finally block has deleted the temp file, so the same path now reaches the
        // missing-file case.
        Assert.Throws<FileNotFoundException>(() => new CRC().GetFileCrc(path));
    }

    [Fact]
    public void StreamAndBinaryReaderGiveSameCrcOnEachCall()
    {
        // Repeating a call checks that each GetStreamCrc starts from the initial value, not from
        // the last result.
        CRC crc = new CRC();
        Assert.Equal(0xCBF43926u, crc.GetStreamCrc(new MemoryStream(Check)));
        Assert.Equal(0xCBF43926u, crc.GetStreamCrc(new BinaryReader(new MemoryStream(Check))));
        Assert.Equal(0xCBF43926u, crc.GetStreamCrc(new MemoryStream(Check)));
        crc.Init(CRC.CRCalgorithm.CRC16_ccitt);
        Assert.Equal(0xE5CCu, crc.GetStreamCrc(new MemoryStream(Check)));
        Assert.Equal(0xE5CCu, crc.GetStreamCrc(new MemoryStream(Check)));
    }

    [Fact]
    public void InitRejectsCustomAndStartsAgain()
    {
        CRC crc = new CRC(CRC.CRCalgorithm.CRC32);
        Feed(crc);
        crc.Init(CRC.CRCalgorithm.CRC32);
        Feed(crc);
        Assert.Equal(0xCBF43926u, crc.crc);
        // Assert.Throws matches the exact type, so Init must throw plain Exception for CRC_custom.
        Assert.Throws<Exception>(() => crc.Init(CRC.CRCalgorithm.CRC_custom));
    }
}

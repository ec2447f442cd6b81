/*
 * Loads an Intel HEX image into a byte array and hands it out in fixed-size blocks. The
 * constructor reads the stream twice: setMaxAddress sizes the array from the data records below
 * 0x10000, the array is filled with 0xFF, and ParseFile writes the record bytes into it. ParseFile
 * then moves the first four image bytes into START_DATA and puts fixed bytes in their place;
 * getStartPacketData hands back the saved ones. INDEX is the block cursor that getNextPacketData
 * advances.
 */
using System;
using System.IO;

namespace BootLoader
{
    internal class HexFile
    {
        private int BLOCK_SIZE, INDEX, MAX_ADDRESS;
        private StreamReader stream;
        private byte[] DATA, START_DATA;
        
        public HexFile(int block_size, StreamReader stream)
        {

            this.BLOCK_SIZE = block_size;
            this.stream = stream;
            this.INDEX = 0;
            this.START_DATA = new byte[4];
            this.setMaxAddress();

            this.DATA = new byte[MAX_ADDRESS];
            for (int i = 0; i < MAX_ADDRESS; i++)
            {
                DATA[i] = 0xFF;
            }

            this.ParseFile();
        }

        private void ParseFile() 
        {
            string line;
            stream.BaseStream.Seek(0, SeekOrigin.Begin);
            int upper = 0;

            line = stream.ReadLine();
            while (line != null) 
            {
                // Fields sit at fixed offsets after the leading ':': byte count at 1, address at
                // 3, record type at 7, data from 9.
                int bytecount = int.Parse(line.Substring(1, 2),System.Globalization.NumberStyles.HexNumber);
			    // The address uses the base from earlier lines; getUpperAddress then updates the
			    // base for the lines after this one.
			    int address = upper + int.Parse(line.Substring(3, 4),System.Globalization.NumberStyles.HexNumber);
                string recorddata;

                upper = getUpperAddress(line, upper);

			    // Only data records (type 00) up to 0xFFFF are stored; data placed higher, such as
			    // configuration bytes, and end records are skipped.
			    if (String.Compare(line.Substring(7,2),"00")==0 && address <= 0xFFFF) 
			    {
				    recorddata=line.Substring(9,bytecount*2);
				    int j=0;
				    for (int i=0; i < recorddata.Length; i+=2)
				    {
					    DATA[address+j]=Convert.ToByte(int.Parse(recorddata.Substring(i,2),System.Globalization.NumberStyles.HexNumber));
					    j++;
				    }
			    }
                line = stream.ReadLine();
            }

            Array.Copy(DATA,0,START_DATA,0,4);
            DATA[0] = 0x81;
            DATA[1] = 0xEF;
            DATA[2] = 0x7E;
            DATA[3] = 0xF0;
        }

        private void setMaxAddress() 
        {
            string line;
            int bytecount, address, upper = 0;

            stream.BaseStream.Seek(0, SeekOrigin.Begin);
            line = stream.ReadLine();
            while (line != null)
            {
                upper = getUpperAddress(line, upper);
                address = upper + int.Parse(line.Substring(3, 4), System.Globalization.NumberStyles.HexNumber);
                if (String.Compare(line.Substring(7, 2), "00") == 0 && address <= 0xFFFF)
                {
                    bytecount = int.Parse(line.Substring(1, 2), System.Globalization.NumberStyles.HexNumber);

                    // Example: records at 0x0000 and 0x0010, 16 bytes each, give 16 and then 32,
                    // while a record starting below the current value leaves it unchanged.
                    if (address >= this.MAX_ADDRESS)
                    {
                        this.MAX_ADDRESS = address+bytecount;
                    }
                }
                line = stream.ReadLine();
            }
        }

        /// <summary>
        /// Extended segment (02) and linear (04) address records set the base of the records that
        /// follow; any base past the first 64 KiB counts as 0x10000. Other records keep upper.
        /// </summary>
        private static int getUpperAddress(string line, int upper)
        {
            if (String.Compare(line.Substring(7, 2), "02") == 0 || String.Compare(line.Substring(7, 2), "04") == 0)
            {
                // line[8] tells 02 (shift by 4) from 04 (shift by 16). A 04 record with 0001 gives
                // 0x10000; a 02 record with 0800 gives 0x8000, which is kept.
                return (int)Math.Min((long)int.Parse(line.Substring(9, 4), System.Globalization.NumberStyles.HexNumber) << (line[8] == '2' ? 4 : 16), 0x10000);
            }
            return upper;
        }

		public byte[] getNextPacketData() 
        {
			return this.getPacketData(this.INDEX++);
		}

        public byte[] getPacketData(int index)
        {
            int position;

            byte[] ret = new byte[this.BLOCK_SIZE];
            int numOfIndexes = this.DATA.Length/this.BLOCK_SIZE;

            // Indexes 0 to DATA.Length / BLOCK_SIZE each return a block, so the last block may
            // reach past the array and is padded with 0xFF. For example, 7000 bytes with 3840 per
            // block give blocks 0 and 1, then null. INDEX++ has already run, so this reset makes
            // the next call start at block 0.
            if(index>numOfIndexes)
            {
                this.INDEX=0;
                return null;
            }

            for (int i = 0; i < this.BLOCK_SIZE; i++)
            {
                position = (this.BLOCK_SIZE * index) + i;

                try
                {
                    ret[i] = DATA[position];
                }
                catch (IndexOutOfRangeException)
                {
                    ret[i] = 0xFF;
                }
            }
            return ret;
        }

        public byte[] getStartPacketData()
        {
            byte[] ret = new byte[this.BLOCK_SIZE];
            for (int i = 0; i < this.BLOCK_SIZE; i++)
            {
                ret[i] = 0xFF;
            }
            // The four bytes go at offsets 60–63, so a BLOCK_SIZE below 64 makes CopyTo throw.
            this.START_DATA.CopyTo(ret, 60);
            return ret;
        }

        public byte[] getDATA()
        {
            return DATA;
        }


        public int checkData(byte[] data, int length) 
        {
            int err = 0;

            int l_orig = DATA.Length;
            int min_length;

            if (l_orig >= data.Length)
            {
                min_length = data.Length;
            }
            else 
            {
                min_length = l_orig;
            }
            // The length argument is replaced, so mismatches are always counted over the shorter
            // array.
            length = min_length;
    
		    for(int i=0; i<length;i++)
		    {
			    if(DATA[i]!=data[i])
			    {
				    err++;
			    }
		    }
    
		    return err;
        }

    }
}

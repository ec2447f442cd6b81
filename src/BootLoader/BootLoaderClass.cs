/*
 * Drives a device bootloader over a USB serial link through a fixed sequence that Run calls in
 * order: enter boot mode, erase, write the image in blocks, read it back and compare, write the
 * held-back start bytes, then start the application. Each step calls wait_for_0F before sending a
 * frame that begins with 0x0F and ends with 0x04; most frames go through dle_packet, and replies
 * are logged. The steps share the packet and buffer fields, the HexFile block cursor and the
 * progress value reported through the BackgroundWorker. Step results of zero or less stop the run;
 * -33 means the handshake got no answer, and -12345 from FTRead is passed up unchanged.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.ComponentModel;

namespace BootLoader
{
    internal partial class BootLoaderClass : IDisposable
    {

        /// <summary>
        /// getData on this object returns its own receive array, so after each read buf_in refers
        /// to that same array.
        /// </summary>
        private FTInterface usb;
        /// <summary>
        /// Written directly by Run and btl_status; btl_status closes it when the link reports an
        /// error, after which further writes would throw.
        /// </summary>
        private StreamWriter log_file;
        private StreamReader stream;
        private HexFile hex;
        /// <summary>
        /// packet holds the unescaped frame being built, and tmp_packet holds a data block or the
        /// escaped frame at different moments. Every wait_for_0F call overwrites buf_out[0], so
        /// steps fill buf_out only afterwards.
        /// </summary>
        private byte[] buf_in, buf_out, packet, tmp_packet, tmp_data;
        private DateTime dt, t_start, t_stop;

        private BackgroundWorker bw;
        /// <summary>
        /// Each step sets a fixed percentage: 1, then 5 rising by one per erase round, 30 rising by
        /// 3 per block, 85 to 95 for read-back, 98, then 100.
        /// </summary>
        private int percent;


        /// <summary>
        /// Run goes ahead only when this equals "OK"; otherwise it returns -1 without touching the
        /// device.
        /// </summary>
        private string CONSTRUCT;
        private string hwType;


        /// <summary>
        /// Enters boot mode and checks that the device answers. Returns -1 if ReportProgress throws
        /// (for example when the worker does not report progress), -33 with no handshake, the reply
        /// length on success, 0 when nothing comes back, and the negative read code otherwise.
        /// </summary>
        public int btl_start()
        {
            byte[] text;
                        
            int count;
            
            percent = 1;
            try
            {
                bw.ReportProgress(percent);
            }
            catch (Exception)
            {
                return -1;
            }
            
            // Fixed byte sequence that is written raw, without escaping, before the break.
            text = new byte [] {0x23,0x42,0x4F,0x4F,0x54,0x5F,0x4D,0x4F,0x44,0x45,0x23};

            usb.FTWrite(text, text.Length);
            // The order is raw bytes, a 300 ms pause, a break held for 2 s, a 500 ms pause, then
            // handshake polling.
            Thread.Sleep(300);
            usb.FTSetBreakOn();
            Thread.Sleep(2000);
            usb.FTSetBreakOff();

            Thread.Sleep(500);


            if (!wait_for_0F())
            {
                return -33;
            }

            // Sent without dle_packet: its only special bytes are the leading 0x0F and trailing
            // 0x04, which dle_packet would leave raw anyway.
            buf_out[0]=0x0F;
            buf_out[1]=0x00;
            buf_out[2]=0x00;
            buf_out[3]=0x00;
            buf_out[4]=0x04;

            log(buf_out, 5, "ZAPSANO");
            usb.FTWrite(buf_out, 5);

            Thread.Sleep(100);

            // A positive count is the reply length and becomes the result; 0 is returned and fails
            // the step in Run; a negative count is returned as is.
            if ((count = usb.FTRead(100)) > 0)
            {
                buf_in = usb.getData();
                log(buf_in, count, "NACTENO");
                return count;
            }
            else if (count == 0)
            {
                log(buf_in, 0, "NACTENO - CHYBA bez odpovedi!");
                return 0;
            }
            log(buf_in, 0, "NACTENO - CHYBA ODPOJENO!");
            return count;
        }


        /// <summary>
        /// Sends erase commands in rounds. MEMORY_SIZE starts as HIGH:LOW and drops by
        /// BLOCK*BLOCK_SIZE each round. check is taken before the drop, so the loop ends only after
        /// a round that starts at 0. With Run's arguments, 0xFCC0 = 64704 and 60*64 = 3840: sixteen
        /// rounds bring it to 3264, the 17th sets it to 0, and an 18th sends a zero size and ends
        /// the loop.
        /// </summary>
        public int btl_clear(Byte HIGH, Byte LOW, Byte BLOCK, uint BLOCK_SIZE)
        {
            int count;
            percent = 5;

            bw.ReportProgress(percent);
            ushort MEMORY_SIZE = (ushort)((HIGH << 8) | LOW);
            ushort BYTES_SEND;

            bool check = true;

            do
            {
                percent++;
                bw.ReportProgress(percent);
                check = MEMORY_SIZE != 0 && check;

                if (MEMORY_SIZE >= (ushort)(BLOCK * BLOCK_SIZE))
                {
                    BYTES_SEND = MEMORY_SIZE;
                    MEMORY_SIZE = (ushort)(MEMORY_SIZE - (ushort)(BLOCK * BLOCK_SIZE));
                }
                else 
                {
                    BYTES_SEND = MEMORY_SIZE;
                    MEMORY_SIZE = 0;
                }
                
                
                if (!wait_for_0F())
                {
                    return -33;
                }

                packet[0] = 0x0F;
                packet[1] = 0x03;
                // The size goes low byte first; dle_packet escapes either byte if it equals 0x0F,
                // 0x04 or 0x05.
                packet[2] = (byte)BYTES_SEND;
                packet[3] = (byte)(BYTES_SEND >> 8);
                packet[4] = 0;
                packet[5] = 0;
                packet[6] = BLOCK;
                packet[7] = 0;
                packet[8] = 0;
                packet[9] = 0x04;

                tmp_packet = dle_packet(packet, 10);
                log(tmp_packet, tmp_packet.Length, "ZAPSANO");
                usb.FTWrite(tmp_packet, tmp_packet.Length);
                // Only negative reads stop the rounds. A 0 read is logged and the loop continues,
                // but the last round's count is the result, so a 0 there fails the step.
                if ((count = usb.FTRead(100)) == -12345)
                {
                    log(buf_in, 0, "NACTENO - CHYBA ODPOJENO");
                    return -12345;
                }
                else if (count < 0)
                {
                    log(buf_in, 0,"NACTENO - CHYBA timeout: "+Convert.ToString(count));
                    return count;
                }
                else
                {
                    buf_in = usb.getData();
                    log(buf_in, count, "NACTENO");
                }
            } while (check);
            return count;
        }

        /// <summary>
        /// Sends the image block by block from HexFile's cursor until it returns null. The running
        /// address grows by BLOCK_SIZE per block. Returns the last reply count and stops at the
        /// first failed handshake or negative read. The cursor resets to 0 when it runs out, so a
        /// later call starts again at block 0.
        /// </summary>
        public int btl_write(int BLOCK_SIZE)
        {
            int count = 0;

            percent = 30;

            bw.ReportProgress(percent);

            int add_address = 0;

            tmp_packet = hex.getNextPacketData();

            while (tmp_packet != null)
            {

                percent += 3;
                bw.ReportProgress(percent);
                
                if (!wait_for_0F())
                {
                    return -33;
                }

                packet[0] = 0x0F;
                packet[1] = 0x04;
                // The address is split into three bytes, low byte first: the shifts keep bits 8–15
                // for packet[3] and bits 16–23 for packet[4]. For 3840 (0x0F00) this gives 0x00,
                // 0x0F, 0x00, and dle_packet then escapes the 0x0F.
                packet[2] = (byte)add_address;
                packet[3] = (byte)((add_address << 16) >> 24);
                packet[4] = (byte)((add_address << 8) >> 24);
                packet[5] = 0;
                packet[6] = 60;

                // Layout is 7 header bytes, the data from index 7, then 0, 0, 0x04, for BLOCK_SIZE
                // + 10 bytes. It assumes HexFile's block length equals BLOCK_SIZE.
                tmp_packet.CopyTo(packet, 7);

                packet[BLOCK_SIZE + 7] = 0;
                packet[BLOCK_SIZE + 8] = 0;
                packet[BLOCK_SIZE + 9] = 0x04;


                tmp_packet = dle_packet(packet, BLOCK_SIZE + 10);

                usb.FTWrite(tmp_packet, tmp_packet.Length);
                log(tmp_packet, tmp_packet.Length, "ZAPSANO");

                if ((count = usb.FTRead(100)) == -12345)
                {
                    log(buf_in, 0, "NACTENO CHYBA ODPOJENO");
                    return -12345;
                }
                else if (count < 0)
                {
                    log(buf_in, 0, "NACTENO CHYBA timeout");
                    return count;
                }
                else
                {
                    buf_in = usb.getData();
                    log(buf_in, count, "NACTENO");
                }

                add_address += BLOCK_SIZE;
                tmp_packet = hex.getNextPacketData();

            }


            return count;
        }

        /// <summary>
        /// Sends one more write frame laid out like btl_write's, with address bytes 0xFC, 0xFC, 0.
        /// Its block is all 0xFF except the four start bytes HexFile removed from the image, at
        /// offsets 60–63. Run calls it after btl_read, so these bytes reach the device only once
        /// the read-back compare has passed.
        /// </summary>
        public int btl_write_start(int BLOCK_SIZE)
        {
            int count = 0;
            percent = 98;

            bw.ReportProgress(percent);

            tmp_packet = hex.getStartPacketData();

            if (!wait_for_0F())
            {
                return -33;
            }

            packet[0] = 0x0F;
            packet[1] = 0x04;
            packet[2] = 0xFC;
            packet[3] = 0xFC;
            packet[4] = 0;
            packet[5] = 0;
            packet[6] = 60;

            tmp_packet.CopyTo(packet, 7);

            packet[BLOCK_SIZE + 7] = 0;
            packet[BLOCK_SIZE + 8] = 0;
            packet[BLOCK_SIZE + 9] = 0x04;


            tmp_packet = dle_packet(packet, BLOCK_SIZE + 10);

            usb.FTWrite(tmp_packet, tmp_packet.Length);
            log(tmp_packet, tmp_packet.Length, "ZAPSANO");
            
            if ((count = usb.FTRead(100)) == -12345)
            {
                log(buf_in, 0, "NACTENO CHYBA ODPOJENO");
                return -12345;
            }
            else if (count < 0)
            {
                log(buf_in, 0, "NACTENO CHYBA timeout");
                return count;
            }
            else
            {
                buf_in = usb.getData();
                log(buf_in, count, "NACTENO");
            }

            return count;
        }

        /// <summary>
        /// Requests a read-back, unescapes the reply with get_clean_data and compares it with the
        /// parsed image. The image still holds the four fixed bytes that btl_write sent. Returns 1
        /// - mismatches, so only a perfect match gives a result above 0.
        /// </summary>
        public int btl_read()
        {
            int count;

            percent = 85;

            bw.ReportProgress(percent);

            if (!wait_for_0F())
            {
                return -33;
            }
            
            packet[0] = 0x0F;
            packet[1] = 0x01;
            packet[2] = 0;
            packet[3] = 0;
            packet[4] = 0;
            packet[5] = 0;
            packet[6] = 0;
            packet[7] = 0xF4;
            packet[8] = 0;
            packet[9] = 0;
            packet[10] = 0x04;

            tmp_packet = dle_packet(packet, 11);
            usb.FTWrite(tmp_packet, tmp_packet.Length);
            log(tmp_packet, tmp_packet.Length, "ZAPSANO");

            if ((count= usb.FTRead(100)) == -12345)
            {
                log(buf_in, 0, "NACTENO CHYBA ODPOJENO");
                return -12345;
            }
            else if (count < 0)
            {
                log(buf_in, 0, "NACTENO CHYBA timeout");
                return count;
            }
            else
            {
                percent = 90;
                bw.ReportProgress(percent);
                buf_in = usb.getData();

                log(buf_in, count, "NACTENO");
            }     

               
            tmp_packet = get_clean_data(buf_in, count);
            log(tmp_packet, tmp_packet.Length, "CLEAN DATA");
            
            

            tmp_data = hex.getDATA();

            log(tmp_data, tmp_data.Length, "ORIGINAL DATA");  
            int hex_check = 0;

            try
            {
                // checkData counts differing bytes over the shorter of the two arrays only.
                hex_check = hex.checkData(tmp_packet, tmp_packet.Length);
            }
            catch (Exception exception)
            {
                // If the comparison throws, nothing was verified, so the step fails.
                hex_check = 1;
                log(null,0,"KONTROLA CHYBA ->");

                log(tmp_packet, tmp_packet.Length, "KONTROLA CHYBA PRECTENO: ");
                tmp_packet = hex.getDATA();
                log(tmp_packet, tmp_packet.Length, "KONTROLA CHYBA v DATA: ");
                log(null, 0, "KONTROLA CHYBA EXCEPTION ->" + exception.Message);
            }

            percent = 95;
            bw.ReportProgress(percent);
            // Worked: 0 mismatches give 1 (pass), 3 mismatches give -2 (fail), and the exception
            // path gives 1 - 1 = 0 (fail).
            return 1 - hex_check;

        }

        /// <summary>
        /// Sends the start-application command raw and reads no reply. Returns 0 on success, and
        /// Run fails this step on any nonzero result, unlike the other steps.
        /// </summary>
        public int btl_app()
        {
            percent = 100;
            bw.ReportProgress(percent);

            if (!wait_for_0F())
            {
                return -33;
            }

            buf_out[0] = 0x0F;
            buf_out[1] = 0x08;
            buf_out[2] = 0x04;
            usb.FTWrite(buf_out, 3);
            log(buf_out, 3, "ZAPSANO");
            return 0;
        }

        /// <summary>
        /// Returns the status of the latest device call, where 0 means success. A nonzero status
        /// logs one line and closes log_file.
        /// </summary>
        public int btl_status()
        {
            int statusFTDI = usb.getStatus();
            if (statusFTDI != 0)
            {
                log_file.WriteLine(" -BTL: CHYBA V PRIPOJENI K ZARIZENI");
                log_file.Close();
            }
            return statusFTDI;
        }

        /// <summary>
        /// Escapes a frame by putting 0x05 before every 0x0F, 0x04 or 0x05 that lies between the
        /// first and last byte; the first and last bytes are copied raw. The first pass counts
        /// those bytes to size the output at length + count. Example: 0F 03 05 04 becomes 0F 03 05
        /// 05 04. Failures are only logged, so the result can be null or partly filled.
        /// </summary>
        private byte[] dle_packet(byte[] packet, int length)
        {
            int j, position;
            byte byte_packet;
            
            byte[] escaped = null;

            log(null, 0, "DEBUG_DLE - START");
            log(null,0, "DEBUG_DLE - VSTUP POLE O DELCE: " + Convert.ToString(length));
            
            int count = 0;
            try
            {
                for (int i = 1; i < length - 1; i++)
                {
                    byte_packet = packet[i];
                    if (byte_packet == 0x0F || byte_packet == 0x04 || byte_packet == 0x05)
                    {
                        count++;
                    }
                }

            }
            catch (Exception exc)
            {
                log(null, 0, "DEBUG_DLE - CHYBA V METODE HLEDANI KONTROLNICH ZNAKU");
                log(null, 0, "DEBUG_DLE - EXCEPTION: " + exc.Message);
            }

            log(null,0, "DEBUG_DLE - POCET KONTROLNICH ZNAKU: " + Convert.ToString(count));



            try
            {
                escaped = new byte[count + length];
            }
            catch (Exception exc)
            {
                log(null,0, "DEBUG_DLE - CHYBA V ZAKLADANI POMOCNEHO POLE: " + Convert.ToString(count+length));
                log(null,0, "DEBUG_DLE - EXCEPTION: " + exc.Message);
            }

            log(null,0, "DEBUG_DLE - POMOCNE POLE ZALOZENO OK");
            j = 0;
            position = 0;

            try
            {
                for (int i = 0; i < length; i++)
                {
                    position = i;
                    byte spec_char = packet[i];

                    if (spec_char == 0x0F || spec_char == 0x04 || spec_char == 0x05)
                    {
                        if (i != 0 && i != length - 1)
                        {
                            // j counts the escapes inserted so far, so i + j is where input byte i
                            // lands.
                            escaped[i + j] = 0x05;
                            j += 1;
                            escaped[i + j] = packet[i];
                        }
                        else
                        {
                            escaped[i + j] = spec_char;
                        }
                    }
                    else
                    {
                        escaped[i + j] = spec_char;
                    }
                }
            }
            catch (Exception exc)
            {
                log(null,0, "DEBUG_DLE - CHYBA V PREVODU - POZICE: " + Convert.ToString(position));
                log(null,0, "DEBUG_DLE - EXCEPTION: " + exc.Message);
            }

            return escaped;
        }

        /// <summary>
        /// Undoes the escaping on a reply: it skips the leading 0x0F bytes, leaves out the last
        /// three bytes and drops each 0x05 escape. Example: 0F 0F 11 05 04 22 AA BB CC (length 9)
        /// has 2 leading 0x0F and 1 escaped pair, so the output has 9 - 2 - 1 - 3 = 3 bytes: 11 04
        /// 22. Errors are logged and shown in a message box, and clean may then be null or partly
        /// filled.
        /// </summary>
        private byte[] get_clean_data(byte[] packet, int length)
        {

            int leading_0F, j, position;
            int count = 0;
            byte byte_packet;
            byte[] clean = null;

            log(null, 0, "DEBUG_CLEAN - START");
            log(null, 0, "DEBUG_CLEAN - VSTUP POLE O DELCE: " + Convert.ToString(length));

            leading_0F = 0;

            try
            {
                // The length - 3 bound keeps this scan out of the final three bytes.
                for (int i = 0; (i < length - 3) && (packet[i] == 0x0F); i++)
                {
                    leading_0F++;
                }
            }
            catch (Exception exc)
            {
                log(null, 0, "DEBUG_CLEAN - CHYBA V METODE HLEDANI 0F ZNAKU");
                log(null, 0, "DEBUG_CLEAN - EXCEPTION: " + exc.Message);
                MessageBox.Show("NASTALA CHYBA 2 - UKONCETE PROGRAM A LOG ODESLETE PROSIM EMAILEM K ANALYZE...");
            }

            int before = 0;
            try
            {
                for (int i = 0; i < length - 3; i++)
                {
                    byte_packet = packet[i];

                    // Counts escaped pairs so the output array matches the number of bytes left
                    // after unescaping; an escaped byte is data and escapes nothing.
                    if ((byte_packet == 0x0F || byte_packet == 0x04 || byte_packet == 0x05) && before == 0x05)
                    {
                        count++;
                        byte_packet = 0;
                    }
                    before = byte_packet;
                }
            }
            catch (Exception exc)
            {
                log(null, 0, "DEBUG_CLEAN - CHYBA V METODE HLEDANI KONTROLNICH ZNAKU");
                log(null, 0, "DEBUG_CLEAN - EXCEPTION: " + exc.Message);
                MessageBox.Show("NASTALA CHYBA 1 - UKONCETE PROGRAM A LOG ODESLETE PROSIM EMAILEM K ANALYZE...");

            }
            log(null, 0, "DEBUG_CLEAN - POCET KONTROLNICH ZNAKU: " + Convert.ToString(count));

            try
            {
                clean = new byte[length - leading_0F - count - 3];
            }
            catch (Exception exc)
            {
                log(null, 0, "DEBUG_CLEAN - CHYBA V ZAKLADANI POMOCNEHO POLE: " + Convert.ToString(count + length));
                log(null, 0, "DEBUG_CLEAN - EXCEPTION: " + exc.Message);
                MessageBox.Show("NASTALA CHYBA 2 - UKONCETE PROGRAM A LOG ODESLETE PROSIM EMAILEM K ANALYZE...");
            }
            j = 0;
            position = 0;
            try
            {
                for (int i = leading_0F; i < length - 3; i++)
                {
                    position = i;
                    // Escaped bytes are skipped over, so every 0x05 met here is an escape and the
                    // byte after it is copied instead.
                    if (packet[i] == 0x05)
                    {
                        i++;
                    }
                    clean[j] = packet[i];
                    j++;
                }
            }
            catch (Exception exc)
            {
                log(null, 0, "DEBUG_CLEAN - CHYBA V PREVODU - POZICE: " + Convert.ToString(position));
                log(null, 0, "DEBUG_CLEAN - EXCEPTION: " + exc.Message);
                MessageBox.Show("NASTALA CHYBA 3 - UKONCETE PROGRAM A LOG ODESLETE PROSIM EMAILEM K ANALYZE...");

            }

            return clean;

        }

        /// <summary>
        /// Runs the steps in order with 100 ms pauses between them and calls Dispose on every exit
        /// after the CONSTRUCT check. Returns 0 when all steps pass. On the first failure it
        /// returns -12345 if that was the step's result, and otherwise the step's number, from 1
        /// (start) to 6 (application start).
        /// </summary>
        public int Run()
        {
            int tmp;

            if (CONSTRUCT != "OK")
            {
                log_file.WriteLine(" -BTL: firmware procedure finished with error...");
                return -1;
            }

            log_file.WriteLine("<--------- NEW BOOTLOADING START --------> ");

            log_file.WriteLine("MAIN: BTL init");


            if ((tmp = btl_start()) <= 0)
            {
                log_file.WriteLine("MAIN: BTL init FAIL " + Convert.ToString(tmp));
                log_file.WriteLine("<--------- NEW BOOTLOADING END --------> ");
                Dispose();
                return (tmp == -12345?-12345:1);
            }
            log_file.WriteLine("MAIN: BTL init OK");

            Thread.Sleep(100);

            // The erase size is 0xFCC0 in rounds of 0x3C * 64 = 3840 bytes, which is also the
            // block size given to the writes.
            if ((tmp = btl_clear(0xFC, 0xC0, 0x3C, 64)) <= 0)
            {
                log_file.WriteLine("MAIN: BTL CLEAR FAIL: " + Convert.ToString(tmp));
                Dispose();
                return (tmp == -12345 ? -12345 : 2);
            }
            log_file.WriteLine("MAIN: BTL CLEAR OK");

            Thread.Sleep(100);

            if ((tmp = btl_write(3840)) <= 0)
            {
                log_file.WriteLine("MAIN: BTL WRITING FAIL: " + Convert.ToString(tmp));
                log_file.WriteLine("<--------- NEW BOOTLOADING END --------> ");
                Dispose();
                return (tmp == -12345 ? -12345 : 3);
            }
            log_file.WriteLine("MAIN: BTL WRITING OK");

            Thread.Sleep(100);


            if ((tmp = btl_read()) <= 0)
            {
                log_file.WriteLine("MAIN: BTL READING FAIL: " + Convert.ToString(tmp));
                log_file.WriteLine("<--------- NEW BOOTLOADING END --------> ");
                Dispose();
                return (tmp == -12345 ? -12345 : 4);
            }
            log_file.WriteLine("MAIN: BTL READING OK");

            Thread.Sleep(100);

            if ((tmp = btl_write_start(3840)) <= 0)
            {
                log_file.WriteLine("MAIN: BTL START WRITE FAIL: " + Convert.ToString(tmp));
                log_file.WriteLine("<--------- NEW BOOTLOADING END --------> ");
                Dispose();
                return (tmp == -12345 ? -12345 : 5);
            }
            log_file.WriteLine("MAIN: BTL START WRITE OK");

            Thread.Sleep(100);

            if ((tmp = btl_app()) != 0)
            {
                log_file.WriteLine("MAIN: BTL START APP FAIL: " + Convert.ToString(tmp));
                log_file.WriteLine("<--------- NEW BOOTLOADING END --------> ");
                Dispose();
                return (tmp == -12345 ? -12345 : 6);
            }
            log_file.WriteLine("MAIN: BTL START APP OK");
            log_file.WriteLine("MAIN: BootLoad process looks OK");
            log_file.WriteLine("<--------- NEW BOOTLOADING END --------> ");
            Dispose();
            return tmp;
        }

        /// <summary>
        /// Polls for an answer: up to 50 times it writes a single 0x0F from buf_out[0], checks
        /// whether any bytes are waiting, then sleeps 10 ms. The count is taken before the sleep,
        /// so a reply that arrives during the sleep is seen on the next try. Giving up takes at
        /// least 50 × 10 ms = 500 ms.
        /// </summary>
        public bool wait_for_0F()
        {
            bool gotcha = false;
            int wait_time = 50;
            while (wait_time > 0)
            {
                buf_out[0] = 0xF;
                usb.FTWrite(buf_out, 1);
                int incoming = usb.BytesOnPort();
                Thread.Sleep(10);
                if (incoming != 0)
                {
                    gotcha = true;
                    break;
                }
                wait_time--;
            }

            if (gotcha)
            {
                log(null, 0, "0F SEKVENCE OK");
                return true;
            }
            else
            {
                log(null, 0, "0F SEKVENCE FAIL");
                return false;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseResources();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

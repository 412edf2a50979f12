/*
 * Rebuilds protocol frames from byte chunks of any size. Write appends bytes under a lock on the
 * buffer, drops leading bytes until "{|" sits at index 0, and reads the base-100 length field.
 * Once the whole frame is buffered, it passes the frame to ReceivedBytesToReceivedPacket, which
 * checks the XOR checksum and calls the action set by SetPacketReceivedAction. _dataLength keeps a
 * parsed length between calls, so a frame split over several writes is completed later. After each
 * frame, Write calls itself with an empty chunk to decode any further frames already buffered.
 */
using Qualero.LineGene.Commons.Log;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Qualero.LineGene.Communications
{
    public class PacketDecoder
    {
        /// <summary>
        /// Holds the bytes not yet consumed; it is also the lock object for Write and Clear.
        /// </summary>
        private List<byte> _receivedBytes;

        public long ReceivedByteCount { get; private set; }


        /// <summary>
        /// The number of base-100 length digits; it must match the encoder's count for frames to
        /// parse.
        /// </summary>
        public readonly int DataLengthByteCount;
        readonly ILogger _logger;

        public PacketDecoder(ILogger logger, int dataLengthByteCount)
        {
            this._logger = logger;
            this.DataLengthByteCount = dataLengthByteCount;
            this.ReceivedByteCount = 0;
            _receivedBytes = new List<byte>();
        }

        /// <summary>
        /// The command-plus-body length of the frame at the front of the buffer, or 0 while no
        /// header has been parsed.
        /// </summary>
        int _dataLength = 0;

        Action<Packet> _packetReceived;
        public void SetPacketReceivedAction(Action<Packet> packetReceived)
        {
            _packetReceived = packetReceived;
        }

        /// <summary>
        /// Goes up only when a packet passes its checksum, so rejected frames use no ID.
        /// </summary>
        int _packetId = 0;

        public void Clear()
        {
            lock (_receivedBytes)
            {
                _receivedBytes.Clear();
                _dataLength = 0;
            }
        }

        public void Write(byte[] values)
        {
            lock (_receivedBytes)
            {
                // Counts every byte written, including bytes later discarded as noise or bad
                // frames.
                this.ReceivedByteCount += values.Length;
                _receivedBytes.AddRange(values);
                // Counts "{|" pairs in the buffer. A '{' as the last byte resets the count to 0,
                // because its '|' may still arrive. Two or more pairs clear the stored length, so
                // the code below reads the length again from the header at the front.
                var lastPacketStart = _receivedBytes.IndexOf((byte)'{');
                int headerOccurs = 0;
                while (lastPacketStart >= 0)
                {
                    if (lastPacketStart == (_receivedBytes.Count() - 1)) // 当{是最后一个字符*
                    {
                        headerOccurs = 0;
                        break;
                    }
                    if (_receivedBytes[lastPacketStart + 1] == '|')
                    {
                        headerOccurs++;
                    }
                    lastPacketStart = _receivedBytes.IndexOf((byte)'{', lastPacketStart + 1);
                }
                if (headerOccurs > 1)
                {
                    _dataLength = 0; // 重新开始定位包
                }

                if (_dataLength == 0)
                {
                    // The minimum needed before the length can be read: a 2-byte header plus the
                    // length digits, which is 4 for two digits.
                    int len = 2 + this.DataLengthByteCount;
                    // Drops bytes until the buffer starts with "{|" or gets shorter than len. For
                    // example, two junk bytes before "{|" and two length bytes are removed one at
                    // a time.
                    while (_receivedBytes.Count >= len
                       && (_receivedBytes[0] != '{' || _receivedBytes[1] != '|')
                       )
                    {// 找到包头退出循环
                        _receivedBytes.RemoveAt(0);
                    }

                    if (_receivedBytes.Count < len) return;
                    {// 已经可以读取数据长度
                        _dataLength = 0;
                        for (int i = 0; i < this.DataLengthByteCount; i++)
                        {
                            // Base-100 digits: bytes 0, 25 give 25, and bytes 1, 2 give 102.
                            _dataLength = _dataLength * 100 + _receivedBytes[2 + i];
                        }
                    }
                }

                // A full frame is header 2 + length digits + _dataLength + checksum 2 + trailer 2.
                // With 2 digits and length 25, that needs 33 bytes.
                if (_dataLength > 0 && _receivedBytes.Count >= _dataLength + this.DataLengthByteCount + 6)
                {
                    // Frames left in the buffer are decoded at once by writing nothing more.
                    ReceivedBytesToReceivedPacket();
                    _dataLength = 0;
                    Write(new byte[0]);
                }
            }
        }

        private void ReceivedBytesToReceivedPacket()
        {
            // After removing the header and length, the command sits at index 0 and the checksum
            // at _dataLength and _dataLength + 1.
            _receivedBytes.RemoveRange(0, 2 + this.DataLengthByteCount); // 移除包头及长度(两种长度)4

            char command = (char)_receivedBytes[0];
            int eCrc = _receivedBytes[_dataLength] * 100 + _receivedBytes[_dataLength + 1];

            // Validate XOR checksum
            int crc = 0;
            // XORs the command and body bytes, matching the encoder's checksum.
            for (int i = 0; i < _dataLength; ++i) crc ^= _receivedBytes[i];

            if (crc == eCrc)
            {
                // The body is bytes 1 to _dataLength - 1. Removing _dataLength + 4 bytes drops the
                // command, body, checksum and "|}".
                byte[] body = _receivedBytes.Skip(1).Take(_dataLength - 1).ToArray(); // x + command + crc + '|' + '}' = _dataLength + 2
                _receivedBytes.RemoveRange(0, _dataLength + 4); // 移除结束符及command及body

                Packet receivedPacket = new Packet(command, body, _packetId++);
                OnPacketReceived(receivedPacket); // 触发Receiver
            }
            else
            {
                _logger.Error("Received wrong data (invalid checksum)", _receivedBytes.ToArray());
                _logger.Error("Discard wrong checksum packet. command=" + command);
                // 如果错误，则在数据中找 '|}'
                int lastIdxOfCrLf = -1; // 不含head one byte
                // On a checksum mismatch, discards everything through the first "|}" after index
                // 0. If none is buffered yet, the bytes stay and the header search in Write later
                // skips them.
                for (int idx = _receivedBytes.IndexOf((byte)'}'); idx > 0; idx = _receivedBytes.IndexOf((byte)'}', idx + 1))
                {
                    if (_receivedBytes[idx - 1] == '|')
                    {
                        lastIdxOfCrLf = idx;
                        break;
                    }
                }
                if (lastIdxOfCrLf > 0)
                {
                    _receivedBytes.RemoveRange(0, lastIdxOfCrLf + 1);
                }
            }
        }

        protected void DebugLog(string message, byte[] bytes)
        {
            if (_logger.IsDebugEnabled)
                _logger.Debug(message + " " + string.Join(" ", bytes.Select(x => x.ToString("X").PadLeft(2, '0'))));
        }

        #region -- private method --

        protected virtual void OnPacketReceived(Packet packet)
        {
            if (_packetReceived != null)
            {
                _packetReceived(packet);
            }
        }

        #endregion
    }
}

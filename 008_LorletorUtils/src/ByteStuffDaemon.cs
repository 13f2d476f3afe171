/*
 * Runs a stop-and-wait exchange over a serial port. Each received byte goes into a ByteStuff
 * decoder. Each complete packet is acked if the sender asked, handed to ProcessPacket and followed
 * by at most one queued outgoing packet. An ack from the other side also releases the next queued
 * packet, or asks QueueEmptyShallIExit whether to stop when nothing is queued.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace Lorletor.Utils
{
  public abstract class ByteStuffDaemon
  {
    private ByteStuff bytestuff = new ByteStuff();
    private Queue<byte[]> txQueue = new Queue<byte[]>();

    public abstract void ProcessPacket(byte[] packet);

    public abstract bool QueueEmptyShallIExit();

    public void Run(string portName, int baud)
    {
      SerialPort port = new SerialPort(portName);
      try
      {

        port.BaudRate = baud;
        port.DataBits = 8;
        port.Parity = Parity.None;
        port.StopBits = StopBits.One;
        port.WriteTimeout = 20000;
        port.ReadTimeout = 20000;
        SerialCom.sOpen(port);

        Int32 rawByte;
        // ReadByte returns -1 at end of stream and throws when no byte arrives within the 20 s
        // read timeout; either way the port is closed in finally.
        while(-1 < (rawByte = port.ReadByte()))
        {
          byte b = Convert.ToByte(rawByte);
          bytestuff.OnRxByte(b);
          if(this.bytestuff.RxPacket())
          {
            byte[] ackPacket = this.bytestuff.GetAckPacket();
            if(ackPacket != null)
              port.Write(ackPacket, 0, ackPacket.Length);
            // The packet is read before ClearRx, which sets it to null.
            this.ProcessPacket(this.bytestuff.GetRxPacket());
            this.bytestuff.ClearRx();
            // SendNext dequeues without a count check, so the queue is checked here first.
            if(txQueue.Count > 0)
              SendNext(port);
          }
          else if(this.bytestuff.RxAck())
          {
            this.bytestuff.ClearRx();
            if(txQueue.Count > 0)
            {
              SendNext(port);
            }
            else
            {
              if(this.QueueEmptyShallIExit())
                break;
            }
          }
        }
      }
      finally
      {
        SerialCom.sCloseDispose(port);
      }
    }

    private void SendNext(SerialPort port)
    {
      byte[] bytes = txQueue.Dequeue();
      this.bytestuff.EncodePacket(bytes);
      byte[] rawPacket = this.bytestuff.GetTxPacket();
      port.Write(rawPacket, 0, rawPacket.Length);
    }

    protected void SendPacket(byte[] packet)
    {
      this.txQueue.Enqueue(packet);
    }
  }
}

// Stand-in for MadWizard.WinUSBNet's USBPipe, USBPipePolicy and USBPipeCollection. Writing to the Out
// pipe hands the packet to the registered device side; reading the In pipe returns that side's reply,
// or throws USBException (a timeout) when there is none.
using System;
using System.Collections.Generic;

namespace MadWizard.WinUSBNet
{
    public class USBPipe
    {
        private readonly USBDevice _device;
        private readonly Queue<byte[]> _replies;

        internal USBPipe(USBDevice device, Queue<byte[]> replies)
        {
            _device = device;
            _replies = replies;
            Policy = new USBPipePolicy();
        }

        public USBPipePolicy Policy { get; private set; }

        public void Write(byte[] buffer)
        {
            byte[] reply = _device.DeviceSide()((byte[])buffer.Clone());
            if (reply != null)
            {
                _replies.Enqueue(reply);
            }
        }

        /// <summary>Copies the next reply into buffer and returns its length.</summary>
        public int Read(byte[] buffer)
        {
            _device.DeviceSide();
            if (_replies.Count == 0)
            {
                throw new USBException("Pipe read timed out after " + Policy.PipeTransferTimeout + " ms.");
            }
            byte[] reply = _replies.Dequeue();
            int length = Math.Min(reply.Length, buffer.Length);
            Array.Copy(reply, buffer, length);
            return length;
        }

        /// <summary>Discards replies not read yet.</summary>
        public void Flush()
        {
            _replies.Clear();
        }

        public void Reset()
        {
            _replies.Clear();
        }
    }

    public class USBPipePolicy
    {
        public int PipeTransferTimeout { get; set; }
    }

    public class USBPipeCollection
    {
        private USBPipeCollection() { }
    }
}

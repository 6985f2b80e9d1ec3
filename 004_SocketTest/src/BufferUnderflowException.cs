/*
 * Exception that carries only a message, handed unchanged to the base Exception.
 */
using System;

namespace SocketTest
{
    class BufferUnderflowException : Exception
    {
        private string p;

        public BufferUnderflowException(string p) : base(p)
        {
        }
    }
}

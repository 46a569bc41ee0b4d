/*
 * Attaches a fixed integer order to whatever element it decorates.
 */
using System;

namespace Bravetec.Common.Core.Attributes
{
    public class OrderAttribute : Attribute
    {
        public readonly int Order;

        public OrderAttribute(int order)
        {
            Order = order;
        }
    }
}

/*
 * Holds pending orders in three bounded stacks, one per priority, each sized by
 * AISettings.ORDER_STACK_LENGTHS. GetNextOrder always takes from High before Default before Low.
 * When all three are empty it returns a new None order instead of null, so callers can always read
 * its Type.
 */
using System.Runtime.Serialization;

namespace AI
{
    public class OrderQueue : ISaveLoad
    {
        protected LimitedStack<Order> stackHigh;
        protected LimitedStack<Order> stackDefault;
        protected LimitedStack<Order> stackLow;

        public OrderQueue()
        {
            stackHigh = new LimitedStack<Order>(AISettings.ORDER_STACK_LENGTHS);
            stackDefault = new LimitedStack<Order>(AISettings.ORDER_STACK_LENGTHS);
            stackLow = new LimitedStack<Order>(AISettings.ORDER_STACK_LENGTHS);
        }

        public void InsertOrder(Order order)
        {
            switch (order.Priority)
            {
                case Order.OrderPrio.High:
                    stackHigh.Push(order);
                    break;
                case Order.OrderPrio.Default:
                    stackDefault.Push(order);
                    break;
                case Order.OrderPrio.Low:
                    stackLow.Push(order);
                    break;
                // Catches any value outside the three named priorities, such as a cast integer,
                // and files it as Low.
                default:
                    stackLow.Push(order);
                    break;
            }
        }

        public Order GetNextOrder()
        {
            if (stackHigh.Count > 0) return stackHigh.Pop();
            if (stackDefault.Count > 0) return stackDefault.Pop();
            if (stackLow.Count > 0) return stackLow.Pop();
            // A fresh None order each time. The agents' Act methods treat it as a failed act
            // through their default branch.
            return (new Order(Order.OrderType.None, Order.OrderPrio.Default));
        }

        public void Clear()
        {
            stackHigh.Clear();
            stackDefault.Clear();
            stackLow.Clear();
        }

        #region SAVE/LOAD
        public object Load(SerializationInfo info)
        {
            OrderQueue oq = new OrderQueue();
            // Replaces the empty stacks the constructor just built with the saved ones. The keys
            // match Save.
            oq.stackHigh = (LimitedStack<Order>)info.GetValue("stackHigh", typeof(LimitedStack<Order>));
            oq.stackDefault = (LimitedStack<Order>)info.GetValue("stackDefault", typeof(LimitedStack<Order>));
            oq.stackLow = (LimitedStack<Order>)info.GetValue("stackLow", typeof(LimitedStack<Order>));
            return oq;
        }

        public void Save(SerializationInfo info)
        {
            info.AddValue("stackHigh", stackHigh);
            info.AddValue("stackDefault", stackDefault);
            info.AddValue("stackLow", stackLow);
        }
        #endregion
    }
}

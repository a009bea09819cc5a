/*
 * Plain record of one tower event's id, type, data, count and call stack.
 */
namespace FSTower
{
    public class TowerEvent
    {
        public int id;
        public TowerEventType type;
        public object data;
        public int count;
        public string callStack;
    }
}

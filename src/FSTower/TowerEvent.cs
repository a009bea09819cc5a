namespace FSTower
{
    // A pending operation of the tower (FSTowerController.AddTowerEvent); the round ends only once they are gone.
    public class TowerEvent
    {
        public int id;
        public TowerEventType type;
        public object data;
        public int count;
        public string callStack;
    }
}

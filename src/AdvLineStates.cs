/*
 * Holds timed integer states and finds the one in force at a given time.
 */
using System.Collections;

public class AdvLineState
{
    public int state;
    public float time;

    public AdvLineState(int state , float time)
    {
        this.state = state;
        this.time = time;
    }

}

class AdvLineStates : ArrayList {
    public AdvLineStates() {
	}
	
	public void addState(AdvLineState als) {
        Add(als);
    }
	
	public int getState(float time) {
        if (Count == 0) {
            return 0;
        }
        AdvLineState als = new AdvLineState(0,0);
        // The last entry in list order whose time is strictly below the query wins: with entries
        // (1 at 5) and (2 at 10), time 10 gives 1 and time 3 gives 0.
        foreach (AdvLineState a in this) {
            if (time > a.time) {
                als = a;
            }
        }
        return als.state;
    }
}

using System.Collections.Generic;

/// <summary>
/// A knock-out tournament, saved inside the player's profile. Each round lists the ids of its
/// players, indexes into Main.profiles, in pairs; a later round's slots fill as winners are known,
/// -1 until then. Id 0, the local player, is always in.
/// </summary>
[System.Reflection.Obfuscation(Exclude = true)]
public class Tournament {
    public class Round {
        public int[] players;
        public Round() {}
    }

    public int rules;
    public int iRound;
    public List<Round> rounds = new List<Round>();

    public Tournament() {}

    /// <summary>
    /// Draws _nPlayers of the profiles, the local player among them, in a random order; the
    /// rounds halve down to the one that holds the winner.
    /// </summary>
    public Tournament(int _rules, int _nPlayers, List<PlayerProfile> _profiles) {
        rules = _rules;
        List<int> others = new List<int>();
        for (int i = 1; i < _profiles.Count; i++) {
            others.Add(i);
        }
        List<int> drawn = new List<int>();
        drawn.Add(0);
        while (drawn.Count < _nPlayers) {
            int pick = Main.dice.range(0, others.Count - 1);
            drawn.Insert(Main.dice.range(0, drawn.Count), others[pick]);
            others.RemoveAt(pick);
        }
        for (int n = _nPlayers; n >= 1; n /= 2) {
            Round round = new Round();
            round.players = new int[n];
            for (int i = 0; i < n; i++) {
                round.players[i] = n == _nPlayers ? drawn[i] : -1;
            }
            rounds.Add(round);
        }
    }

    /// <summary>
    /// The first pair of the current round whose winner is not known yet; false when the
    /// tournament is over.
    /// </summary>
    public bool getNextGame(out int _a, out int _b) {
        _a = _b = -1;
        int pair = getNextPair();
        if (pair < 0) {
            return false;
        }
        _a = rounds[iRound].players[pair * 2];
        _b = rounds[iRound].players[pair * 2 + 1];
        return true;
    }

    /// <summary>
    /// The winner of the next game goes on to the next round; once every pair of the round has
    /// played, the tournament moves on to the next round.
    /// </summary>
    public void setWinner(int _id) {
        int pair = getNextPair();
        if (pair < 0) {
            return;
        }
        rounds[iRound + 1].players[pair] = _id;
        if (getNextPair() < 0) {
            iRound++;
        }
    }

    public bool isFinished() {
        return iRound >= rounds.Count - 1;
    }

    int getNextPair() {
        if (isFinished()) {
            return -1;
        }
        int[] next = rounds[iRound + 1].players;
        for (int i = 0; i < next.Length; i++) {
            if (next[i] < 0) {
                return i;
            }
        }
        return -1;
    }
}

/*
 * Shows a player's leaderboard rank in a TextMesh, prefixed by _InitText. SetRank blanks the text
 * and asks JDGameCenter for the score, passing this GameObject. The SetGameCenterScore overloads
 * take the result and write the rank, or "N/A" when there is none and _ShowOnlyIfAvailable is
 * false.
 */
using UnityEngine;

public class GUILeaderboardRank : MonoBehaviour 
{
	public TextMesh _TextMesh;
	public string _InitText;
	public bool _ShowOnlyIfAvailable = true;

	private string m_strLeaderboardID = string.Empty;
	private int m_nRank = -1;
	
	public void SetRank(string strLeaderboardID)
	{
		m_strLeaderboardID = strLeaderboardID;
		
		// If the request cannot be made and _ShowOnlyIfAvailable is false, "N/A" is shown at once;
		// otherwise the text stays blank until a score arrives.
		if(JDGameCenter.GetPlayerScore(strLeaderboardID, gameObject) || _ShowOnlyIfAvailable)
		{
			_TextMesh.text = string.Empty;
		}
		else
		{
			_TextMesh.text = _InitText + "N/A";
		}
	}

	public void SetGameCenterScore(GameCenterScore score)
	{
		if(score != null)
		{
			_TextMesh.text = _InitText + score.rank.ToString();
		}
		else if(!_ShowOnlyIfAvailable)
		{
			_TextMesh.text = _InitText + "N/A";
		}
	}

	public void SetGameCenterScore(string strScore)
	{
		if(!string.IsNullOrEmpty(strScore))
		{
			_TextMesh.text = _InitText + strScore;
		}
		else if(!_ShowOnlyIfAvailable)
		{
			_TextMesh.text = _InitText + "N/A";
		}
	}
}

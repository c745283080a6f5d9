/*
 * UI row that shows one Ranking. Initialize keeps the owning tab and the record, fills the
 * position, name and score labels, and draws the portrait from the appearance sets and gender with
 * the "Mask" option.
 */
using UnityEngine;

public class RankingEntry : MonoBehaviour
{
    public UILabel positionLabel;

    public PortraitManager portraitManager;

    public UILabel nameLabel;

    public UILabel scoreLabel;

    private RankingTab rankingTab;
    private Ranking ranking;

    public Ranking Ranking
    {
        get { return ranking; }
    }

    public void Initialize(RankingTab rankingTab, Ranking ranking)
    {
        this.rankingTab = rankingTab;
        this.ranking = ranking;

        positionLabel.text = ranking.position.ToString();
        portraitManager.SetAppareance(ranking.appareance_sets, ranking.gender, "Mask");
        nameLabel.text = ranking.name;
        scoreLabel.text = ranking.score.ToString();
    }
}

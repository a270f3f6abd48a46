/*
 * Queues milestone headlines into the news ticker as the player's calorie total passes powers of
 * ten. It subscribes to NewsFeed's initialization event. Each time the feed initializes, it
 * refills the milestones from 10^6 to 10^20 and restarts a coroutine that compares them with the
 * total every 10 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NewsFeedProgressChecker : MonoBehaviour
{
    [SerializeField]
    private Fatirus fatirus;

    private class ProgressNews
    {
        public double ownCalorie;
        public string message;
        public bool general;

        public ProgressNews(double ownCalorie, string message, bool general = true)
        {
            this.ownCalorie = ownCalorie;
            this.message = message;
            this.general = general;
        }
    }
    private List<ProgressNews> progressNewsList = new List<ProgressNews>();

    private Coroutine progressChecker;

    private void Start()
    {
        // Subscribes in Start, relying on NewsFeed.instance having been set in NewsFeed's Awake.
        NewsFeed.instance.OnInitialized += Initialize;
    }

    private void Initialize()
    {
        progressNewsList.Clear();

        // Entries built with general false are queued for a single showing and never join the
        // feed's random rotation.
        progressNewsList.Add(new ProgressNews(Math.Pow(10, 6), "[속보] 패티러스 버거 돌풍! 지점마다 문전성시!", false));
        progressNewsList.Add(new ProgressNews(Math.Pow(10, 7), "[뉴스] 신생 패스트푸드 패티러스 버거 돌풍! 공격적인 영업 전략으로 점유율 독식 중"));
        progressNewsList.Add(new ProgressNews(Math.Pow(10, 8), "[뉴스] 패티러스 버거, 한 블록에 3개 지점 설립 허가"));
        progressNewsList.Add(new ProgressNews(Math.Pow(10, 9), "[뉴스] 패티러스 버거, 같은 건물에 두 개의 지점 오픈 해프닝"));
        progressNewsList.Add(new ProgressNews(Math.Pow(10, 10), "[뉴스] 패티러스 버거 체인점 설립 전략 부작용? 점주들 불만 잇따라..."));
        progressNewsList.Add(new ProgressNews(Math.Pow(10, 11), "[속보] 패티러스 치킨 돌풍!", false));
        progressNewsList.Add(new ProgressNews(Math.Pow(10, 12), "[뉴스] 돌풍 주역 패티러스 치킨, 패티러스 버거와 동일한 그룹!"));
        progressNewsList.Add(new ProgressNews(Math.Pow(10, 13), "[뉴스] 채식주의자 협회, \"치킨은 원래 채소다.\""));
        progressNewsList.Add(new ProgressNews(Math.Pow(10, 14), "[뉴스] 가장 신중한 채식주의자마저 유혹해버린 패티러스 치킨 집중 탐구"));
        progressNewsList.Add(new ProgressNews(Math.Pow(10, 15), "[뉴스] \"최근의 햄버거와 치킨의 이상 돌풍 현상은 건강에 큰 위협 될 수 있어\", 전문가 경고"));
        progressNewsList.Add(new ProgressNews(Math.Pow(10, 16), "[속보] 최근 한 달 간 성인 비만율 5% 급증!"));
        progressNewsList.Add(new ProgressNews(Math.Pow(10, 17), "[뉴스] 마을 곳곳에서 이상한 소문 잇따라"));
        progressNewsList.Add(new ProgressNews(Math.Pow(10, 18), "[뉴스] (주)타피루스 체중계 스타트업, 올해 최고 혁신 디자인상 수상 유력"));
        progressNewsList.Add(new ProgressNews(Math.Pow(10, 19), "[뉴스] 타피루스 체중계, 햄버거와 치킨에 지친 시민들에게 새로운 활력 불어넣어"));
        progressNewsList.Add(new ProgressNews(Math.Pow(10, 20), "[뉴스] 타피루스 체중계, 공공 보건소 체지방 측정 협력업체 선정"));

        // Stopping the previous checker keeps repeated feed initializations from running two loops
        // over the same list.
        if(progressChecker != null)
            StopCoroutine(progressChecker);
        progressChecker = StartCoroutine(CheckProgress());
    }

    private IEnumerator CheckProgress()
    {
        while(true)
        {
            // FindAll returns a separate list, so removing from progressNewsList inside the loop
            // is allowed. The comparison is strict, and every milestone passed is queued at once
            // in list order: a total of 2.5e9 queues the 10^6 through 10^9 entries together. Each
            // entry fires once per Initialize.
            List<ProgressNews> fittedNewsList = progressNewsList.FindAll(x => x.ownCalorie < fatirus.ownCalorie);
            foreach(ProgressNews news in fittedNewsList)
            {
                NewsFeed.instance.ShowEventNews(news.message, news.general);
                progressNewsList.Remove(news);
            }

            yield return new WaitForSeconds(10.0f);
        }
    }
}

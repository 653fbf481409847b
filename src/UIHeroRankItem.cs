/*
 * Fills one rank row of a hero's advancement view with a rank title, a colour set for that rank
 * band and the equipment that rank needs. Init picks colours by rank and reads one item ID per
 * equipment slot from the hero equipment table, showing or hiding each slot's icon.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class UIHeroRankItem : MonoBehaviour
{
    public int m_iRank = 0;

    public UISprite m_Background = null;
    public UILabel m_Title = null;
    public UILoadCommon[] m_EquipmentParent = null;

    private List<UIEquipment> m_Equipment = new List<UIEquipment>();

    public void Init(Hero hero, int rank)
    {
        m_iRank = rank;

        // The title key is "UI40" plus the rank padded to two digits, so rank 3 reads "UI4003".
        m_Title.text = Localization.Get("UI40" + m_iRank.ToString("00"));

        //每个排名有各自的颜色
        switch(m_iRank)
        {
            // Rank 1, and any rank not listed, keeps the colours set on the prefab.
            case 1:
                break;

            case 2:
            case 3:
                m_Title.color = new Color(30f / 255f, 255f / 255f, 0f / 255f);
                m_Background.color = new Color(121f / 255f, 1f, 116f / 255);
                break;

            case 4:
            case 5:
            case 6:
                m_Title.color = new Color(0f / 255f, 118f / 255f, 1f);
                m_Background.color = new Color(165f / 255f, 210f / 255f, 1f);
                break;

            case 7:
            case 8:
            case 9:
            case 10:
            case 11:
                m_Title.color = new Color(1f,0f,248f/255f);
                m_Background.color = new Color(1f, 0f, 248f / 255f);
                break;
            case 12:
                m_Title.color = new Color(1f, 164f/255f, 0f);
                m_Background.color = new Color(1f, 174f / 255f, 0f);
                break;
        }


        // Built in parent order, so slot i in the table matches icon i here.
        foreach (UILoadCommon uiTempequipment in m_EquipmentParent)
        {
            m_Equipment.Add(uiTempequipment.goUI.GetComponent<UIEquipment>());
        }

        for (int i = 0; i < HeroEquipment.EQUIPMENT_COUNT; i++)
        {
            //根据当前的排名和i取得装备
            string sKey = "HeroEQItemID_" + (i + 1).ToString();
            // The table is looked up by hero ID, rank and the column "HeroEQItemID_" plus the slot
            // number counting from 1.
            int iItemId = CommonData.Instance.mHeroEquipmentTable.GetValue<int>(hero.m_iHeroID, rank, sKey);

            if (iItemId != 0)
            {
                //有装备，那么展示装备
                if (i < m_Equipment.Count)
                {
                    m_Equipment[i].SetEquipment(new Item(iItemId, 1), hero.m_iLevel);
                }
            }
            else
            {
                //这个地方说明并不能得到装备，或者是没有完全解锁该slot。
                m_Equipment[i].SetEquipment(null, hero.m_iLevel);
                m_Equipment[i].SetType(UIEquipment.EType.eHide);
            }
        }
    }
}

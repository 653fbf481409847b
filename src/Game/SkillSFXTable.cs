/*
 * Loads one skill's effect settings by table ID. The effect and sound names are kept as strings.
 * The sound type and the placement type are parsed from text into enum values, so text that
 * matches no enum member throws an exception here.
 */
using System;
using UnityEngine;

namespace Game
{
	//==============================================
	// 技能特效控制
	//==============================================
	public struct SkillSFXTable
	{
		public string SFXName;
		public string SEName;
		public ESEType eSEType;
		public ETransformType eTransformType;

		// ID 索引
		public SkillSFXTable(int id) : this()
		{   
			SFXName = CommonData.Instance.mSFXTable.GetValue<string>(id, "SmallMonsterSFX", null); //所屬特效
			SEName = CommonData.Instance.mSFXTable.GetValue<string>(id, "SoundSE", null); //特效播放音效名稱
			// 特效音效種類
			eSEType = (ESEType)System.Enum.Parse(typeof(ESEType), CommonData.Instance.mSFXTable.GetValue<string>(id, "SoundSEType", null)); 
			// 播放特效的位置種類
			eTransformType = (ETransformType)System.Enum.Parse(typeof(ETransformType), CommonData.Instance.mSFXTable.GetValue<string>(id, "TransformType", null));
		}
	}
}

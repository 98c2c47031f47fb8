/*
 * Holds three public inspector references by component type and defines no behaviour; nothing in
 * the class reads them.
 */
using UnityEngine;

public class MissionSelectScript : MonoBehaviour
{
    public AssetBundlesetterUILabelSetter                   m_AssetBundlesetterUILabelSetter;
    public MissionSelect_chapterBaseCell                    m_MissionSelect_chapterBaseCell;
    public MissionSelect_chapterCell                        m_MissionSelect_chapterCell;
};

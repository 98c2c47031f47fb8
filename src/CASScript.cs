/*
 * Holds one public reference for each of a long list of project and Unity component types and
 * defines no behaviour; nothing in the class reads or writes these fields. Unity serializes each
 * public field, so components assigned in the inspector stay referenced by whatever object carries
 * this script.
 */
using UnityEngine;

public class CASScript: MonoBehaviour
{
    public CASCam                    m_CASCam;
    public CASCmd                    m_CASCmd;
    public CASCmdBackToSPField       m_CASCmdBackToSPField;
    public CASCmdCADSet              m_CASCmdCADSet;
    public CASCmdCamActive           m_CASCmdCamActive;
    public CASCmdCamInactive         m_CASCmdCamInactive;
    public CASCmdDispGUI             m_CASCmdDispGUI;
    public CASCmdDispTelop           m_CASCmdDispTelop;
    public CASCmdEffectInFrontOfCam  m_CASCmdEffectInFrontOfCam;
    public CASCmdEffectOn            m_CASCmdEffectOn;
    public CASCmdEffectOnTransform   m_CASCmdEffectOnTransform;
    public CASCmdFaceColAnim         m_CASCmdFaceColAnim;
    public CASCmdFacialAnim          m_CASCmdFacialAnim;
    public CASCmdFacialClip          m_CASCmdFacialClip;
    public CASCmdGoToSPField         m_CASCmdGoToSPField;
    public CASCmdJumpFrame           m_CASCmdJumpFrame;
    public CASCmdMecanimSetInt       m_CASCmdMecanimSetInt;
    public CASCmdMenuItemAttribute   m_CASCmdMenuItemAttribute;
    public CASCmdNameAttribute       m_CASCmdNameAttribute;
    public CASCmdNextSeq             m_CASCmdNextSeq;
    /// <summary>
    /// Unlike its neighbours this field lacks the m_ prefix; Unity matches serialized data by field
    /// name, so renaming it loses any reference already assigned in the inspector.
    /// </summary>
    public CASCmdPlayPRIDELOR             CASCmdPlayPRIDELOR;
    public CASCmdPlayBtVoice         m_CASCmdPlayBtVoice;
    public CASCmdRecoverHP           m_CASCmdRecoverHP;
    public CASCmdSetAnimCtrl         m_CASCmdSetAnimCtrl;
    public CASCmdSetDamage           m_CASCmdSetDamage;
    public CASCmdTimeStop            m_CASCmdTimeStop;
    public CASeqMan                  m_CASeqMan;
    public CASequence                m_CASequence;
    public CASequence_c              m_CASequence_c;
    public CastCtrl                  m_CastCtrl;
    public CASTimeLine               m_CASTimeLine;
    public CADSetlist                m_CADSetlist;
    public MagicData                 m_MagicData;
    public CharLinker                m_CharLinker;
    public CharMecanimCtrl           m_CharMecanimCtrl;
    public CharMecanimCtrl_c         m_CharMecanimCtrl_c;
    public FacialEvent               m_FacialEvent;
    public TweenCtrl                 m_TweenCtrl;
    public TweenCtrl2                m_TweenCtrl2;
    public FacialAnimeSet            m_FacialAnimeSet;
    public CharaAnimeSet             m_CharAnimeSet;
    public ExtraAnime                m_ExtraAnime;
    public InitAnimKicker            m_InitAnimKicker;
    public InitAnimFromAnimator      m_InitAnimFromAnimator;
    public CharaColor                m_CharaColor;
    public SDBGCtrl                  m_SDBGCtrl;
    public AutoEffect                m_AutoEffect;
    public Aspect16_9                m_Aspect16_9;
    public SoundPRIDELORSet_Sys           m_SoundPRIDELORSet_Sys;
    public SoundPRIDELORSet               m_SoundPRIDELORSet;
    public SoundPRIDELORTypeSet           m_SoundPRIDELORTypeSet;
    /// <summary>
    /// TrailRenderer and SkinnedMeshRenderer are Unity's own renderer components, unlike most of
    /// the types above.
    /// </summary>
    public TrailRenderer             m_TrailRenderer;
    public SkinnedMeshRenderer       m_SkinnedMeshRenderer;
};

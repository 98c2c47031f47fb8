/*
 * Holds one public reference for each of a set of Unity and project component types and has no
 * behaviour of its own; nothing in the class reads or writes any field.
 */
using UnityEngine;

public class AnimatorScript: MonoBehaviour
{
    /// <summary>
    /// Unity serializes each public field, so whatever is assigned in the inspector stays
    /// referenced by the object that carries this component.
    /// </summary>
    public Avatar                   m_Avatar;
    public RuntimeAnimatorController m_runtimeAnimatorController;
    public ParticleSystem           m_particleSystem;
    public ParticleSystemRenderer   m_particleSystemRenderer;
    public MeshCollider             m_meshCollider;
    public BoxCollider              m_boxCollider;
    public SphereCollider           m_sphereCollider;
    public CapsuleCollider          m_capsuleCollider;
    public HingeJoint               m_hingeJoint;
    public FixedJoint               m_fixedJoint;
    public CharacterJoint           m_characterJoint;
    public SpringJoint              m_springJoint;
    public ConfigurableJoint        m_configurableJoint;
    public SpringBone               m_SpringBone;
    public SpringCollider           m_SpringCollider;
    public SpringManager            m_SpringManager;
    public SpringLookAtGround       m_SpringLookAtGround;
    public InitAnimNop              m_InitAnimNop;

};

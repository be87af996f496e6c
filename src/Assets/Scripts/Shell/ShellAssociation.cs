using Air;
using UnityEngine;
using ProtoBuf;

/// <summary>
/// Saved with protobuf-net, so the ProtoMember numbers identify fields in stored data and must stay
/// unchanged. Consts are not saved.
/// </summary>
[ProtoContract]
public class ShellAssociation
{
    [ProtoMember(1)] public Commandment commandment;

    /// <summary>
    /// protobuf-net builds instances through the parameterless constructor, so loaded shells also
    /// get this initial foundation.
    /// </summary>
    [ProtoMember(2)] public CommandmentFoundation foundation = Memory.New<CommandmentFoundation>(); //keep the cf

    [ProtoMember(3)] public float strength;

    /// <summary>
    /// Create sets strength to 1 unless it is kept, and each strengthen adds 1. So
    /// manifestStrengthLimit counts successful checks: with a limit of 3, the create plus two
    /// strengthens make the shell ready on the third check.
    /// </summary>
    const float StrengthIncrease = 1;

    [ProtoMember(4)] private float manifestStrengthLimit;

    [ProtoMember(5)] private int shellCreateCount;
    /// <summary>
    /// Past this count CreateShellAssociation returns before replacing the foundation, which bounds
    /// the retry paths below until the counter is set back to zero.
    /// </summary>
    const int ShellCreateCountLimit = 30;
    public ShellAssociation() { }

    public ShellAssociation(Commandment p_commandment, float p_manifestStrengthLimit)
    {
        commandment = p_commandment;
        strength = 0;
        manifestStrengthLimit = p_manifestStrengthLimit;
    }

    /// <summary>
    /// Resets the shell, creates a new one and shows the association balloon.
    /// </summary>
    public void ChangeShellAssociation(CityAssociations p_cityAss, bool p_keepStrength = true)
    {
        // The foundation is cleared first, and the counter is zeroed so earlier attempts cannot
        // block this creation. The balloon comes last so it shows the new foundation.
        ResetShellAssociation(p_keepStrength);
        shellCreateCount = 0;
        CreateShellAssociation(p_cityAss, p_keepStrength);
        ShowAssociationBalloon(p_cityAss, false);
    }

    /// <summary>
    /// Resets the shell foundation and, unless kept, its strength.
    /// </summary>
    public void ResetShellAssociation(bool p_keepStrength = false)
    {
        foundation.Reset();

        if (!p_keepStrength)
        {
            strength = 0;
        }
    }

    /// <summary>
    /// Successfully checks the association and strengthens or creates the shell.
    /// </summary>
    public void Associate(CityAssociations p_cityAss, bool p_keepStrength)
    {
        if (foundation.IsReset)
        {
            shellCreateCount = 0;
            CreateShellAssociation(p_cityAss,p_keepStrength);
        }
        else
        {
            StrengthenShellAssociation(p_cityAss);
        }

        if (!IsManifestationReady)
        {
            ShowAssociationBalloon(p_cityAss, false);
        }

        CheckAssociationManifestation(p_cityAss);
    }

    void ShowAssociationBalloon(CityAssociations p_cityAss, bool p_isDeclaration)
    {
        // Shows the foundation of the shell found through p_cityAss for this commandment, not
        // necessarily this instance's.
        p_cityAss.cProps.ourCity.cityLeaderAnimator.ShowAssociationBalloon(commandment.foundation, p_cityAss.GetShellAssociationByCommandment(commandment).foundation, p_isDeclaration);
    }

    void CreateShellAssociation(CityAssociations p_cityAss, bool p_keepStrength)
    {
        // Strength is set before the limit check, so it changes even when no new foundation is
        // built.
        if (!p_keepStrength)
        {
            strength = StrengthIncrease;
        }
        shellCreateCount++;
        if (shellCreateCount > ShellCreateCountLimit)
        {
            return;
        }

        foundation = CommandmentAssociation.ConstructRandomAssociatedFoundation(p_cityAss.cProps.ourCity, commandment.foundation);

        //debug
        var likedState = p_cityAss.cProps.doctrine.JudgeCommandmentFoundationReturnLikedState(foundation);
        var cityApplicable = p_cityAss.cProps.ourCity.IsApplicable(foundation);
        var alreadyExists = commandment.FoundationExistsInCommandment(foundation);
        if (likedState != CityFaith.CommandmentLikeState.Disliked &&
            likedState != CityFaith.CommandmentLikeState.Unpopular &&
            foundation != commandment.foundation && !alreadyExists && !cityApplicable)
        {
        }
    }

    void StrengthenShellAssociation(CityAssociations p_cityAss)
    {
        strength += StrengthIncrease;
    }

    /// <summary>
    /// Checks if the shell is full and an association is to be manifested from it.
    /// </summary>
    void CheckAssociationManifestation(CityAssociations p_cityAss)
    {
        if (IsManifestationReady)
        {
            //if association is not applicable, try another one - failsafe
            if (!p_cityAss.cProps.ourCity.IsApplicable(foundation))
            {
                // The counter is not reset here, so past the limit the foundation is kept and may
                // stay non-applicable. ManifestShell then adds it without following it.
                CreateShellAssociation(p_cityAss, true); //try finding new foundation
            }

            if (commandment.CanAddAssociation(foundation))
            {
                ManifestShell(p_cityAss, p_cityAss.cProps.ourCity.IsApplicable(foundation));
                p_cityAss.ResetBoredomOfCommandment(commandment);
            }
            else
            {
                var defyingNow = p_cityAss.IsDefyingCommandment(commandment);
                //check if already defied
                if (commandment.FoundationExistsInCommandment(foundation))
                {
                    if (defyingNow)
                    {
                        if (commandment.IsAssociationListFull)
                        {
                            //just get a new one
                            ResetShellAssociation(true);
                            CreateShellAssociation(p_cityAss,true);
                        }
                        else //new defied commandment is added
                        {

                            // If the create limit is hit, the foundation stays reset, and the next
                            // Associate call starts a fresh cycle. Strength is kept, so the shell
                            // remains ready.
                            ResetShellAssociation(true);
                            CreateShellAssociation(p_cityAss, true);
                            //add to association list, then in followers list
                            if (!commandment.FoundationExistsInCommandment(foundation))
                            {
                                ManifestShell(p_cityAss, p_cityAss.cProps.ourCity.IsApplicable(foundation));
                                p_cityAss.ResetBoredomOfCommandment(commandment);
                                p_cityAss.StopDefyingCommandment(commandment);
                            }
                        }
                    }
                    else
                    {
                        //simply add if not already following it instead
                        for (int i = 0; i < commandment.associations.Count; i++)
                        {
                            CommandmentAssociation assoc = commandment.associations[i];

                            if (assoc.foundation == foundation && p_cityAss.cProps.ourCity.IsApplicable(foundation))
                            {
                                assoc.AddCityToFollowingAndRemoveFromOriginal(p_cityAss.cProps.ourCity,true);
                                commandment.SetVisualsDirty(true);
                                p_cityAss.ResetBoredomOfCommandment(commandment);
                                // The default argument clears strength too. With no matching
                                // applicable association, the shell stays ready and retries on the
                                // next check.
                                ResetShellAssociation();
                                break;
                            }
                        }
                    }
                }
                else if (commandment.IsAssociationListFull)
                {
                    if (!defyingNow)
                    {
                        //if the commandment list is full, follow the most liked existing association instead
                        if (commandment.HasAnyNonRemovedAssociations)
                        {
                            CommandmentAssociation mostLiked = commandment.FindMostLikedApplicableAssociationByCity(p_cityAss.cProps.ourCity);
                            if (mostLiked != null)
                            {
                                mostLiked.AddCityToFollowingAndRemoveFromOriginal(p_cityAss.cProps.ourCity,true);
                                p_cityAss.ResetBoredomOfCommandment(commandment);
                                commandment.SetVisualsDirty(true);
                            }
                        }
                    }
                }
            }
        }
    }

    void ManifestShell(CityAssociations p_cityAss, bool p_alsoFollowIt)
    {
        // This may return null. The shell is reset either way, so a failed add still clears
        // strength.
        CommandmentAssociation addedAssociation = commandment.AttemptAddAssociation(foundation,p_cityAss.cProps.ourCity);

        if (addedAssociation != null)
        {
            if (p_alsoFollowIt)
            {
                addedAssociation.AddCityToFollowingAndRemoveFromOriginal(p_cityAss.cProps.ourCity, true);
            }
            else
            {
                //remove existing associations that no one is following - trying to keep the list modest in items
                commandment.OrderRemovalOfNotFollowedAssociations();
            }
            commandment.SetVisualsDirty(true);
        }

        ResetShellAssociation();
    }

    public bool IsManifestationReady
    {
        get
        {
            return strength >= manifestStrengthLimit;
        }
    }

    /// <summary>
    /// Gets the Liked State of the shell.
    /// The shell comes with a commandmentFoundation, this method sends it to the objects CityFaith that judges it vs. doctrine
    /// and returns the result
    /// </summary>
    public CityFaith.CommandmentLikeState GetShellAssociationLikedStateByCity(City p_city)
    {
        return p_city.cProps.doctrine.JudgeCommandmentFoundationReturnLikedState(foundation);
    }
}

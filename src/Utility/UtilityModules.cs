/*
 * Shared till helpers: a two-step variant picker and a permission check that can fall back to a
 * token prompt. GetItemVariants opens one DiscoveryItemVariant dialog per variant dimension and
 * reports through Result whether the caller may go on. CashPermissionAuth tries the user level,
 * then a specific permission, then optionally AuthTokenAuth, and can show a warning when all of
 * them fail.
 */
using Common.Enum;
using SymeLor.Classes;
using SymeLor.Db;
using SymeLor.Windows;
using SymeLor.Windows.Discovery;
using NerpLabels._Labels;
using StandardHelper.Enum;
using StandardHelper.Models;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;

namespace SymeLor.Utility
{
    public static class UtilityModules
    {
        /// <summary>
        /// Expression-bodied property, so the setting is read again from the global cash settings
        /// on every access rather than kept.
        /// </summary>
        private static int _secrets => Common.GlobalProperties.GlobalPropertyCash.Instance().GetSetting<int>(CashSetting.AuthTokenSecret);

        /// <summary>
        /// Obtenção da variante atraves do discovery
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static ItemVariantSelectedModel GetItemVariants(Common.Model.ItemCashModel item)
        {
            // Result starts false, so each early return below that doesn't set it reports a
            // cancelled or impossible selection.
            var result = new ItemVariantSelectedModel();

            // A null or non-variant item needs no selection, so it counts as success with both
            // line IDs left unset.
            if (item == null || item.ItemsType != ItemsType.Variant)
            {
                result.Result = true;
                return result;
            }

            // A variant item with no first dimension returns with Result still false.
            if (!item.Variant1.HasValue)
            {
                return result;
            }

            var (variantLines1, variantLines2) = Queries.GetItemVariantLines(item.Variant1.Value, item.Variant2);

            var discovery1 = new DiscoveryItemVariant(variantLines1, System.Windows.Controls.SelectionMode.Single, null);
            // The comparison with true also treats a null result from ShowEx as a cancel.
            if (discovery1.ShowEx() != true)
            {
                return result;
            }

            result.SelectedVariantLineID1 = discovery1.SelectedItem;

            // A single-dimension item skips this block and succeeds with only
            // SelectedVariantLineID1 set.
            if (item.Variant2.HasValue)
            {
                try
                {
                    var discovery2 = new DiscoveryItemVariant(variantLines2, System.Windows.Controls.SelectionMode.Single, null);
                    if (discovery2.ShowEx() != true)
                    {
                        return result;
                    }

                    result.SelectedVariantLineID2 = discovery2.SelectedItem;
                }
                catch (Exception e)
                {
                    // An exception in the second dialog is logged, and the code still falls
                    // through to Result = true with SelectedVariantLineID2 unset.
                    Common.Helper.Logger.Error(e);
                }
            }

            result.Result = true;
            return result;
        }

        /// <summary>
        /// Pop up para fazer a autenticação atraves do token
        /// </summary>
        /// <returns></returns>
        public static bool AuthTokenAuth()
        {
            var popUp = new PopUp(TypePopUp.InsertNumber, Labels.AuthRequired, null);

            var txtAuthToken = CiD.AddTextBox(popUp.ControlWrapPanel, Labels.AuthToken, TextBoxDictionary.SearchArticle, LabelDictionary.Search);
            txtAuthToken.Focus();

            popUp.ShowEx();

            // A cancelled dialog returns false without validating the text.
            if (popUp.DialogResult == true)
            {
                // The typed text is checked against the secret setting, with 5 passed as the third
                // argument; any mismatch falls through to false.
                if (Common.Helper.Extention.NerpAuthHelper.ValidaEan13(txtAuthToken.Text, _secrets, 5))
                {
                    return true;
                }

            }

            return false;
        }

        /// <summary>
        /// Autenticar  e retornar true/false
        /// </summary>
        /// <param name="cashPriviledge"></param>
        /// <param name="canAuthToken"></param>
        /// <param name="showPopUpNotAuth">mostrar popUp</param>
        /// <param name="min">nivel minimo do utilizador, para efetuar operação</param>
        /// <returns></returns>
        public static bool CashPermissionAuth(CashPriviledge? cashPriviledge, bool canAuthToken = false, bool showPopUpNotAuth = false, UserLevel? min = null)
        {
            //Utilizador tem de ter o nivel correto ou ter as permissões
            // ou ser valida a autenticação através do token
            if ((min.HasValue && Common.GlobalProperties.GlobalPropertyCash.Instance().CashUser.UserLevel >= min) ||
                (cashPriviledge.HasValue && Common.GlobalProperties.GlobalPropertyCash.Instance().CashUser.HasCashPermission(cashPriviledge.Value)) ||
                (canAuthToken && AuthTokenAuth()))
            {
                // Checks short-circuit in order: level, permission, then token, so the token popup
                // appears only when the first two fail and canAuthToken is set; with min and
                // cashPriviledge null and canAuthToken false, the method returns false.
                return true;
            }

            //Mostrar uma mensagem ao utilizador
            if (showPopUpNotAuth)
            {
                // Any failure while showing the warning is swallowed, so the method still returns
                // false.
                try
                {
                    var popUp = new PopUp(TypePopUp.Warning, Labels.NotAuth, null);
                    popUp.ShowEx();
                }
                catch
                {

                }
            }

            return false;
        }
    }
}

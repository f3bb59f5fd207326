/*
 * Declares no members of its own; everything it offers comes from NotityHelper.
 */
using Math_House;
using Newtonsoft.Json;
using System.Windows;
using TOUModel;
using TOUPublic.Public.Tool;
using TOUPublic.UI.Form;

namespace JALLEREN.UserPageBLL
{
    public class ProjectManagerPageBLL : NotityHelper
    {
    }
}

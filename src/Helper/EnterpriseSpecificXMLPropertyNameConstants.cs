/*
 * Three public static strings, each set to its own field name, used as property names; they are
 * fields, not constants.
 */
using System;

namespace Enterprise.ServiceCommon.Helper
{
public class EnterpriseSpecificXMLPropertyNameConstants
{
public EnterpriseSpecificXMLPropertyNameConstants()
{
}
public static String EnterpriseGroupName = "EnterpriseGroupName";
public static String EnterpriseQueuedByUserLogin = "EnterpriseQueuedByUserLogin";
public static String EnterpriseQueuedByUserFriendlyName = "EnterpriseQueuedByUserFriendlyName";


}
}

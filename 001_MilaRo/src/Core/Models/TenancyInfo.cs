/*
 * Pairs a root tenant id with a parent tenant id under record value equality.
 */
namespace Milaro.Core.Models;

public record TenancyInfo(string RootTenantId, string ParentTenantId);

/*
 * Supplies the current local time through IDateTimeService, using DateTime.Now.
 */
namespace Horizon.Client.Models.Services;

using System;
using Horizon.Client.Contracts;

public class SystemDateTimeService : IDateTimeService
{
    public DateTime Now => DateTime.Now;
}

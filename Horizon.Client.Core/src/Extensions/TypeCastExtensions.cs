#region

using System.Security;

#endregion

namespace Horizon.Client.Extensions;

public static class TypeCastExtensions
{
    #region Public Methods

    /// <summary>
    /// Returns true with default for null when T is a reference or nullable type; any exception
    /// during conversion returns false.
    /// </summary>
    public static bool TryCastValue<T>(this object? @this, out T value)
    {
        var toType = typeof(T);

        value = default;

        var casted = false;

        try
        {
            if (@this == null)
            {
                return toType.IsValueType == false || Nullable.GetUnderlyingType(toType) is not null;
            }

            //
            // See if the current instance's type can be assigned directly to
            // the target type. This must be checked before the IConvertible
            // implementation below. There's no point in attempting any
            // conversions if the original type can already be assigned to the
            // target type. This is also needed for special types like
            // DBNull which is not directly convertible but implements
            // IConvertible through an internal class.
            //
            if (@this.GetType() == toType)
            {
                casted = true;
                value = (T)@this;
            }
            else if (toType.IsInstanceOfType(@this))
            {
                casted = true;
                value = (T)@this;
            }
            else if (toType.IsEnum)
            {
                // Enum names are tried first, then integers; Enum.ToObject accepts integers not
                // defined in the enum.
                var input = @this.ToString();
                if (input != null && Enum.IsDefined(toType, input))
                {
                    casted = true;
                    value = (T)Enum.Parse(toType, input);
                }
                else
                {
                    if (int.TryParse(input, out var intValue))
                    {
                        casted = true;
                        value = (T)Enum.ToObject(toType, intValue);
                    }
                }
            }

            // Falls back to Convert.ChangeType when T implements IConvertible.
            if (!casted && toType.GetInterface("System.IConvertible") != null)
            {
                var castedValue = Convert.ChangeType(@this, toType);
                if (castedValue != null)
                {
                    casted = true;
                    value = (T)castedValue;
                }
            }

            // Copies the string form character by character into a new SecureString.
            if (!casted && toType == typeof(SecureString))
            {
                var secureValue = new SecureString();
                var input = @this.ToString();
                if (input != null)
                {
                    input.ToList().ForEach(secureValue.AppendChar);

                    casted = true;
                    value = (T)(object)secureValue;
                }
            }
        }
        catch (Exception)
        {
            return false;
        }

        return casted;
    }
    #endregion Public Methods
}

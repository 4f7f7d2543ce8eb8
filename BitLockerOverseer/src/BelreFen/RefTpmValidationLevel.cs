/*
 * Holds one mutable TpmValidationLevel value in a class, so every holder of the object sees the
 * same changes.
 */
namespace BelreFen
{
    public class RefTpmValidationLevel
    {
        public TpmValidationLevel.Enum ValidationLevel;

        public RefTpmValidationLevel( TpmValidationLevel.Enum vl )
        {
            ValidationLevel = vl;
        }
    }
}

namespace Registration
{
    /// <summary>
    /// What the helper is started for (the action= argument).
    /// </summary>
    public enum ActionType
    {
        activation,
        restore,
        feedback,
        bug_report
    }

    /// <summary>
    /// The names of the arguments, written as name=value.
    /// </summary>
    public enum ParametrType
    {
        action,
        body,
        not_update,
        path_to_program,
        product_id,
        reg_param,
        support_name
    }
}

namespace Registration.View
{
    /// <summary>
    /// The picture of the notice screen.
    /// </summary>
    public enum ImageType
    {
        WaitCursor,
        Done,
        Error
    }
}

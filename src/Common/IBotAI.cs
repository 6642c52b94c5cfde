namespace Common {
    /// <summary>
    /// A computer opponent, asked once per simulation frame; null means no action.
    /// </summary>
    public interface IBotAI {
        Messages.PlayerCommand Evaluate(Simulation simulation);
    }
}
